/*
 * Loads the game's saved state from PlayerPrefs when the app starts, fills in defaults for any
 * missing keys, and saves challenge progress when the app goes to the background or quits. One
 * instance survives scene changes, guarded by a static flag. LoadData pushes saved values into
 * other managers (tutorial, pockle, decoration, challenge) and keeps the timer end values in its
 * own fields. On return from the background, the pause handler refreshes the time and weather,
 * restarts the BGM, places food again and updates local notifications.
 */
using UnityEngine;
using System;

public class DataManager : SingletonMonoBehaviour<DataManager>
{
    public enum ActionMode
    {
        Walk,
        Stand,
        Jump,
        Dive,
        Sit,
        Sleep,
        Prone,
        Climb,
        HoldRope,
        LieDownSide,
        Peep,
        Stick,         
    };

    public enum CameraMode
    {
        Stop,
        Move,
        Watch,
        NoTouch,
    };

    public enum GodMode
    {
        Camera,
        Park,
        Return,
        Out,
    };

    public enum CanvasMode
    {
        None,
        Zukan,
        Magic,
        Decoration,
        Challenge,
        Setting,
        Shop,
    };

    public enum PaymentType
    {
        Ticket,//使用するぽっくるチケットの枚数
        Video, //再生させる動画ID
        IAP, //購入するショップアイテム
    };

    public enum RewardType
    {
        Heart,//取得するハート数
        GoldHeart,//取得するハート数
        Ticket,//取得するチケットの枚数
        Pockle,//あたえるぽっくるID
        ReleaseCondition,//発見可能にするぽっくるID
        DoubleGodHeart,
        Decoration,
    };

    /// <summary>
    /// Filled in Awake from the level data strings; the loop starts at index 1, so index 0 keeps
    /// its default 0.
    /// </summary>
    [ReadOnly]
    public int[] levelUpPoint;

    /// <summary>
    /// These timer fields hold whole seconds on the same scale as GameManager.currentTime; LoadData
    /// sets them from PlayerPrefs or from the current time.
    /// </summary>
    [ReadOnly]
    public long timeFullPockle;
    [ReadOnly]
    public long timeEndDailyChallenge;
    [ReadOnly]
    public long timeEndBigPockle;
    [ReadOnly]
    public long timeEndDoubleCoin;
    [ReadOnly]
    public long timeEndReleaseConditionLock;
    [ReadOnly]
    public long timeEndTicketLock;
    [ReadOnly]
    public long timeEndDecoLock;

    //プレイヤーの状態に関するキー
    public const string USER_ID = "USER_ID";
    public const string LANGUAGE = "LANGUAGE";
    public const string LEVEL = "LEVEL";
    public const string LEVEL_POINT = "LEVEL_POINT";
    public const string HEART = "HEART";
    public const string GOLD_HEART = "GOLD_HEART";
    public const string TICKET = "TICKET";
    public const string GOLD_HEART_PURCHASED = "GOLD_HEART_PURCHASED";
    public const string TICKET_PURCHASED = "TICKET_PURCHASED";

    //広告（UnityAnalytics）に関するキー
    public const string BANNER_AD_RATE = "BANNER_AD_RATE";
    public const string VIDEO_AD_RATE = "VIDEO_AD_RATE";
    public const string NATIVE_AD_RATE = "NATIVE_AD_RATE";

    //ぽっくるデータに関するキー
    public const string ARRAY_CHALLENGE_VALUE = "ARRAY_CHALLENGE_VALUE";
    public const string ARRAY_CHALLENGE_STATE = "ARRAY_CHALLENGE_STATE";
    public const string ARRAY_FOUND_COUNT = "ARRAY_FOUND_COUNT";
    public const string SKIP_COUNT = "SKIP_COUNT";
    public const string DICT_POCKLE_RANK = "DICT_POCKLE_RANK";
    public const string DICT_FOUND_COUNT = "DICT_FOUND_COUNT";
    public const string DICT_RELEASE_CONDITION = "DICT_RELEASE_CONDITION";
    public const string PLASED_DECORATIONS_INFO = "PLASED_DECORATIONS_INFO";
    public const string PURCHASED_DECORATIONS_VALUE = "PURCHASED_DECORATIONS_VALUE";
    public const string REST_POCKLE_VALUE = "REST_POCKLE_VALUE";
    public const string REST_FOOD_VALUE = "REST_FOOD_VALUE";
    public const string TIME_FULL_POCKLE = "TIME_FULL_POCKLE";
    public const string TIME_FULL_FOOD = "TIME_FULL_FOOD";
    public const string TIME_END_DAILY_CHALLENGE = "TIME_END_DAILY_CHALLENGE";
    public const string TIME_END_BIG_POCKLE = "TIME_END_BIG_POCKLE";
    public const string TIME_END_DOUBLE_COIN = "TIME_END_DOUBLE_COIN";
    public const string TIME_END_RELEASE_CONDITION_LOCK = "TIME_END_RELEASE_CONDITION_LOCK";
    public const string TIME_END_TICKET_LOCK = "TIME_END_TICKET_LOCK";
    public const string TIME_END_DECO_LOCK = "TIME_END_DECO_LOCK";
    public const string TIME_LAST_GET_WAIT_BONUS = "TIME_LAST_GET_WAIT_BONUS";

    //ゲーム設定に関するキー
    public const string SETTING_BGM_VOLUME = "SETTING_BGM_VOLUME";
    public const string SETTING_SE_VOLUME = "SETTING_SE_VOLUME";
    public const string SETTING_FPS = "SETTING_FPS";
    public const string SETTING_RESOLUTION = "SETTING_RESOLUTION";
    public const string SETTING_ENABLE_NOTIFICATION = "SETTING_ENABLE_NOTIFICATION";
    public const string IS_ASKED_NOTIFICATION = "IS_ASKED_NOTIFICATION";

    public const string TITLE_NEWS_NO = "TITLE_NEWS_NO";

    //ゲーム進行に関するキー
    public const string IS_FINISHED_TUTORIAL = "IS_FINISHED_TUTORIAL";
    public const string IS_FINISHED_UNITYADS_FIRST_VIEW = "IS_FINISHED_UNITYADS_FIRST_VIEW";
    public const string IS_REQUESTED_REVIEW = "IS_REQUESTED_REVIEW";
    public const string IS_FINISHED_FOOD_EXPLAIN = "IS_FINISHED_FOOD_EXPLAIN";
    public const string IS_COMPLETED_ALL = "IS_COMPLETED_ALL";
    public const string IS_ALLOWED_OPEN_SHOP = "IS_ALLOWED_OPEN_SHOP";

    //パーマネント商品かどうかに関するキー
    public const string IS_PURCHASED_OJIWARP = "IS_PURCHASED_OJIWARP";
    public const string IS_PURCHASED_REMOVE_ADS = "IS_PURCHASED_REMOVE_ADS";
    public const string IS_PURCHASED_REMOVE_VIDEO_ADS = "IS_PURCHASED_REMOVE_VIDEO_ADS";

    /// <summary>
    /// Static, so it keeps its value when a new scene loads another DataManager; it is what lets
    /// the first instance win.
    /// </summary>
    static bool created = false;

    public bool isInitializedLocalNotification = false;

    /// <summary>
    /// The first instance to wake keeps itself alive across scenes and loads the save; any later
    /// instance destroys its own GameObject, so LoadData runs once per app launch.
    /// </summary>
    void Awake()
    {
        //シーン遷移時もゲームデータを破棄せずに維持する
        if (created)
        {
            Debug.Log("DataManagerのAwake(前シーンからのデータ保持)");
            Destroy(this.gameObject);
        }
        else
        {
            Debug.Log("DataManagerのAwake(初回、データを取得)");
            created = true;
            DontDestroyOnLoad(this.gameObject);
            LoadData();
        }

        //文字型データを数値型に変換してセットしておく
        levelUpPoint = new int[MessageManager.Instance.levelData.levelUpPoint.Length];
        for (int i = 1; i < levelUpPoint.Length; i++)
        {
            levelUpPoint[i] = int.Parse(MessageManager.Instance.levelData.levelUpPoint[i]);
        }
    }

    /// <summary>
    /// The tutorial check must come first: when the tutorial is unfinished, DeleteAll wipes every
    /// key, so each HasKey test below then finds nothing and writes its default again.
    /// </summary>
    void LoadData()
    {
        if (PlayerPrefs.HasKey(IS_FINISHED_TUTORIAL))
        {
            // A saved tutorial flag sets the tutorial step to 100, and a missing flag sets it to
            // 0.
            TutorialManager.Instance.tutorialNum = 100;
        }
        else
        {
            TutorialManager.Instance.tutorialNum = 0;
            //チュートリアルが終わっていない場合、セーブデータをすべて削除
            PlayerPrefs.DeleteAll();
        }

        //ユーザーIDがセーブされていない場合、生成してセーブ(初回のみ実行)
        if (!PlayerPrefs.HasKey(USER_ID))
        {
            PlayerPrefs.SetString(USER_ID, GenerateID());
        }

        // Volumes start at 10.0 and FPS and resolution flags at true, and each is written only if
        // its key is missing, so values the player has changed are kept.
        if (!PlayerPrefs.HasKey(SETTING_BGM_VOLUME))
        {
            PlayerPrefs.SetFloat(SETTING_BGM_VOLUME, 10.0f);
        }

        if (!PlayerPrefs.HasKey(SETTING_SE_VOLUME))
        {
            PlayerPrefs.SetFloat(SETTING_SE_VOLUME, 10.0f);
        }

        if (!PlayerPrefs.HasKey(SETTING_FPS))
        {
            PlayerPrefsEx.SetBool(SETTING_FPS, true);
        }

        if (!PlayerPrefs.HasKey(SETTING_RESOLUTION))
        {
            PlayerPrefsEx.SetBool(SETTING_RESOLUTION, true);
        }

        if (!PlayerPrefs.HasKey(LEVEL))
        {
            PlayerPrefs.SetInt(LEVEL, 1);
        }

        if (PlayerPrefs.HasKey(PURCHASED_DECORATIONS_VALUE))
        {
            DecorationManager.Instance.dictPurchasedValue = PlayerPrefsEx.GetDictionary(PURCHASED_DECORATIONS_VALUE);
        }

        // Both challenge arrays start as all zeros, with one slot for each of
        // ChallengeManager.CHALLENGE_LIST_VALUE challenges.
        if (!PlayerPrefs.HasKey(ARRAY_CHALLENGE_VALUE))
        {
            PlayerPrefsEx.SetIntArray(ARRAY_CHALLENGE_VALUE, new int[ChallengeManager.CHALLENGE_LIST_VALUE]);
        }

        if (!PlayerPrefs.HasKey(ARRAY_CHALLENGE_STATE))
        {
            PlayerPrefsEx.SetIntArray(ARRAY_CHALLENGE_STATE, new int[ChallengeManager.CHALLENGE_LIST_VALUE]);
        }

        if (!PlayerPrefs.HasKey(ARRAY_FOUND_COUNT))
        {
            // The array has one more slot than there are pockle names; with 20 names it has 21
            // entries.
            PockleManager.Instance.foundCount = new int[MessageManager.Instance.pockleData.nameEn.Length + 1];
            PlayerPrefsEx.SetIntArray(ARRAY_FOUND_COUNT, PockleManager.Instance.foundCount);
        }
        else
        {
            PockleManager.Instance.foundCount = PlayerPrefsEx.GetIntArray(ARRAY_FOUND_COUNT);

            //アプデで新ぽっくるが追加された場合、今までのPrefsのデータに新ぽっくるの欄を追加する
            if (PlayerPrefsEx.GetIntArray(ARRAY_FOUND_COUNT).Length <= MessageManager.Instance.pockleData.nameEn.Length)
            {
                Array.Resize(ref PockleManager.Instance.foundCount, MessageManager.Instance.pockleData.nameEn.Length + 1);
                PlayerPrefsEx.SetIntArray(ARRAY_FOUND_COUNT, PockleManager.Instance.foundCount);
            }
        }

        if (PlayerPrefs.HasKey(DICT_FOUND_COUNT))
        {
            PockleManager.Instance.dictFoundCount = PlayerPrefsEx.GetDictionary(DICT_FOUND_COUNT);
        }

        if (PlayerPrefs.HasKey(DICT_POCKLE_RANK))
        {
            PockleManager.Instance.dictPockleRank = PlayerPrefsEx.GetDictionary(DICT_POCKLE_RANK);
        }

        if (PlayerPrefs.HasKey(DICT_RELEASE_CONDITION))
        {
            PockleManager.Instance.dictReleaseCondition = PlayerPrefsEx.GetDictionary(DICT_RELEASE_CONDITION);
        }

        // Ticks count 100-nanosecond steps, so dividing by 10,000,000 gives whole seconds since
        // 0001-01-01 UTC; every timer below is compared on this scale.
        GameManager.Instance.currentTime = (DateTime.UtcNow.Ticks / 10000000);

        if (!PlayerPrefs.HasKey(SKIP_COUNT))
        {
            PlayerPrefs.SetInt(SKIP_COUNT, 0);
        }

        //最初のセーブ日時データを作る
        if (!PlayerPrefs.HasKey(TIME_FULL_POCKLE))
        {
            PlayerPrefsEx.SetLong(TIME_FULL_POCKLE, GameManager.Instance.currentTime);
            timeFullPockle = GameManager.Instance.currentTime;
        }
        else
        {
            timeFullPockle = PlayerPrefsEx.GetLong(TIME_FULL_POCKLE);
        }

        if (!PlayerPrefs.HasKey(TIME_FULL_FOOD))
        {
            PlayerPrefsEx.SetLong(TIME_FULL_FOOD, GameManager.Instance.currentTime);
        }

        // A fresh save starts with a rest value of 1 for pockles and 3 for food.
        if (!PlayerPrefs.HasKey(REST_POCKLE_VALUE))
        {
            PlayerPrefs.SetInt(REST_POCKLE_VALUE, 1);
        }

        if (!PlayerPrefs.HasKey(REST_FOOD_VALUE))
        {
            PlayerPrefs.SetInt(REST_FOOD_VALUE, 3);
        }

        if (!PlayerPrefs.HasKey(TIME_END_DAILY_CHALLENGE))
        {
            // With no saved daily end time, ChallengeManager.ResetLimitTime sets it, and
            // timeEndDailyChallenge is not set here in that case.
            ChallengeManager.Instance.ResetLimitTime();
        }
        else
        {
            timeEndDailyChallenge = PlayerPrefsEx.GetLong(TIME_END_DAILY_CHALLENGE);
        }

        if (!PlayerPrefs.HasKey(TIME_END_BIG_POCKLE))
        {
            // Set ten seconds before now, so on a fresh save this end time has already passed.
            timeEndBigPockle = GameManager.Instance.currentTime - 10;
            PlayerPrefsEx.SetLong(TIME_END_BIG_POCKLE, timeEndBigPockle);
        }
        else
        {
            timeEndBigPockle = PlayerPrefsEx.GetLong(TIME_END_BIG_POCKLE);
        }

        // The double coin and the three lock timers start at now on a fresh save, so each is
        // already at its end time; saved values are loaded as they are.
        if (!PlayerPrefs.HasKey(TIME_END_DOUBLE_COIN))
        {
            PlayerPrefsEx.SetLong(TIME_END_DOUBLE_COIN, GameManager.Instance.currentTime);
            timeEndDoubleCoin = GameManager.Instance.currentTime;
        }
        else
        {
            timeEndDoubleCoin = PlayerPrefsEx.GetLong(TIME_END_DOUBLE_COIN);
        }

        if (!PlayerPrefs.HasKey(TIME_END_RELEASE_CONDITION_LOCK))
        {
            PlayerPrefsEx.SetLong(TIME_END_RELEASE_CONDITION_LOCK, GameManager.Instance.currentTime);
            timeEndReleaseConditionLock = GameManager.Instance.currentTime;
        }
        else
        {
            timeEndReleaseConditionLock = PlayerPrefsEx.GetLong(TIME_END_RELEASE_CONDITION_LOCK);
        }

        if (!PlayerPrefs.HasKey(TIME_END_TICKET_LOCK))
        {
            PlayerPrefsEx.SetLong(TIME_END_TICKET_LOCK, GameManager.Instance.currentTime);
            timeEndTicketLock = GameManager.Instance.currentTime;
        }
        else
        {
            timeEndTicketLock = PlayerPrefsEx.GetLong(TIME_END_TICKET_LOCK);
        }

        if (!PlayerPrefs.HasKey(TIME_END_DECO_LOCK))
        {
            PlayerPrefsEx.SetLong(TIME_END_DECO_LOCK, GameManager.Instance.currentTime);
            timeEndDecoLock = GameManager.Instance.currentTime;
        }
        else
        {
            timeEndDecoLock = PlayerPrefsEx.GetLong(TIME_END_DECO_LOCK);
        }

        if (!PlayerPrefs.HasKey(TIME_LAST_GET_WAIT_BONUS))
        {
            PlayerPrefsEx.SetLong(TIME_LAST_GET_WAIT_BONUS, GameManager.Instance.currentTime);
        }

        if (!PlayerPrefs.HasKey(IS_FINISHED_UNITYADS_FIRST_VIEW))
        {
            PlayerPrefsEx.SetBool(IS_FINISHED_UNITYADS_FIRST_VIEW, false);
        }
    }

    /// <summary>
    /// Builds an 8-character string; for each character a coin flip of Random.Range(1, 3), which
    /// returns 1 or 2, picks the digit set or the letter set, and then a random character from that
    /// set.
    /// </summary>
    public string GenerateID()
    {
        string number = "0123456789";
        string upper = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        char[] c = new char[8];

        for (int i = 0; i < 8; i++)
        {
            switch (UnityEngine.Random.Range(1, 3))
            {
                case 1:
                    c[i] = number[UnityEngine.Random.Range(0, number.Length)];
                    break;
                case 2:
                    c[i] = upper[UnityEngine.Random.Range(0, upper.Length)];
                    break;
            }
        }

        return new string(c);
    }

    /// <summary>
    /// pause is true when the app moves to the background and false when it returns.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        //バックグラウンド移行
        if (pause)
        {
            //チャレンジ進捗度を保存
            PlayerPrefsEx.ExchangeIntArray(DataManager.ARRAY_CHALLENGE_VALUE, ChallengeNumber.MoveDistance, (int)ChallengeManager.Instance.moveDist);
            PlayerPrefs.Save();

            if (PlayerPrefsEx.GetBool(DataManager.SETTING_ENABLE_NOTIFICATION))
            {
                // A notification is scheduled only if some time is left; restTime is cast to int
                // seconds as the delay.
                if(GameManager.Instance.restTime > 0)
                {
                    UniLocalNotification.Register((int)GameManager.Instance.restTime, "ぽっくる達が出現したようじゃ！", "みつけて！おじぽっくるDX");
                }

                Debug.Log("バックグラウンド移行、データを保存、ぽっくる全登場まで" + GameManager.Instance.restTime + "秒");
            }
        }
        //バックグラウンド復帰
        else
        {
            //時間を最新のものに更新してから昼夜を再描写
            WeatherManager.Instance.GetCurrentTime();

            // Weather is not redrawn while the Zukan canvas is shown.
            if (!GameManager.Instance.canvasZukan.activeSelf)
            {
                WeatherManager.Instance.ChangeWeaterBasedOnTime(true, WeatherManager.Instance.time);
                WeatherManager.Instance.ChangeButterflyTex();
                Debug.Log("バックグラウンドから復帰、天気を変更");
            }

            //BGMを再生しなおす
            if (GameManager.Instance.canvasTitle.activeSelf)
            {
                SoundManager.Instance.PlayBGM(SoundManager.Instance.BGM_title);
            }
            else if (PlayerPrefsEx.GetBool(DataManager.IS_FINISHED_TUTORIAL))
            {
                int timeBGM = WeatherManager.Instance.time;

                // Values from 360 up to 1079 choose the noon track; anything else, such as 1080 or
                // 300, chooses the night track.
                if (timeBGM >= 360 && timeBGM < 1080)
                {
                    SoundManager.Instance.PlayBGM(SoundManager.Instance.BGM_noon);
                }
                else
                {
                    SoundManager.Instance.PlayBGM(SoundManager.Instance.BGM_night);
                }
            }
            else
            {
                SoundManager.Instance.PlayBGM(SoundManager.Instance.BGM_god);
            }

            // Food is placed again only after the first load has finished, so a resume during
            // startup skips it.
            if (GameManager.Instance.isInitialLoaded)
            {
                GameManager.Instance.CreateFood();// 再配置する 
            }

            //ローカルプッシュ通知に関する処理（許可する機能が実装されたため）
            if (PlayerPrefsEx.GetBool(DataManager.IS_ASKED_NOTIFICATION) && !PlayerPrefs.HasKey(DataManager.SETTING_ENABLE_NOTIFICATION))
            {
                PlayerPrefsEx.SetBool(DataManager.SETTING_ENABLE_NOTIFICATION, UniLocalNotification.IsLocalNotificationPermitted());
                Debug.Log("SETTING_ENABLE_NOTIFICATIONは" + UniLocalNotification.IsLocalNotificationPermitted());
            }

            // When local notifications are initialized, any that were scheduled on pause are
            // cancelled now that the app is active again.
            if (isInitializedLocalNotification)
            {
                UniLocalNotification.CancelAll();
            }
        }
    }

    //アプリケーション終了時の処理
    void OnApplicationQuit()
    {
        Debug.Log("アプリを終了OnApplicationQuit");

        //チャレンジ進捗度を保存
        PlayerPrefsEx.ExchangeIntArray(DataManager.ARRAY_CHALLENGE_VALUE, ChallengeNumber.MoveDistance, (int)ChallengeManager.Instance.moveDist);
        PlayerPrefs.Save();
    }
}
