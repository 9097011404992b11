/*
 * Picks one of three ad network components on the same GameObject and sends banner, native,
 * interstitial and rewarded video requests to it, then grants the reward. Each network's weight
 * comes from one of three config strings. Awake parses any cached copies from PlayerPrefs and,
 * when online, starts coroutines that download fresh copies and re-parse only when the text has
 * changed. WatchVideoAd stores the reward type, picks a network by weight and asks it to play.
 * GetReward then grants the prize using that stored type; it is called from a network's close
 * callback, as Adfuri's is, or directly when video ads were bought off. Start must run before any
 * show or hide call, because it looks up the network components.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class AdManager : SingletonSerializedMonoBehaviour<AdManager>
{
    /// <summary>
    /// Set in Start from the sibling component; every banner and interstitial call goes through it.
    /// </summary>
    [ReadOnly]
    public AdMob _Admob;

    [ReadOnly]
    public UnityAds _UnityAds;

    [ReadOnly]
    public Adfuri _Adfuri;

    public GameObject loadAdPanel;

    /// <summary>
    /// Set true and false by Adfuri's native load callbacks; ShowNative and Adfuri.MoveNativePos do
    /// nothing while it is false.
    /// </summary>
    [ReadOnly]
    public bool isLoadedNativeAd = false;

    /// <summary>
    /// Written by WatchVideoAd and read later by GetReward, so a second WatchVideoAd before the
    /// first reward arrives replaces the type that gets granted.
    /// </summary>
    [ReadOnly]
    public DataManager.RewardType adRewardType;

    /// <summary>
    /// Each dictionary maps a network name to an integer weight, parsed by ConvertDictionary; a
    /// missing name is read as weight 0 everywhere in these files.
    /// </summary>
    [Header("広告データ")]
    [ReadOnly]
    public Dictionary<string, int> dictBannerAdRate = new Dictionary<string, int>();

    [ReadOnly]
    public Dictionary<string, int> dictVideoAdRate = new Dictionary<string, int>();

    [ReadOnly]
    public Dictionary<string, int> dictNativeAdRate = new Dictionary<string, int>();

    /// <summary>
    /// Reset to false at the start of every WatchVideoAd.
    /// </summary>
    public bool isFailedUnityAds;

    public bool isFailedAdMob;

    /// <summary>
    /// Loading in Awake puts the cached weights in place before any Start method, including
    /// Adfuri's init code, can read them.
    /// </summary>
    void Awake()
    {
        CheckAdNum();
    }

    void Start()
    {
        // These lookups only find components on this same GameObject; if one is absent the field
        // stays null and calls through it throw.
        _Admob = GetComponent<AdMob>();
        _UnityAds = GetComponent<UnityAds>();
        _Adfuri = GetComponent<Adfuri>();
    }

    #region 広告読み込み
    //------------------------------------------------
    // 広告読み込み
    //------------------------------------------------
    void CheckAdNum()
    {
        //--- 送り忘れ防止のためにオフラインでもデータあったら上書く
        Debug.Log("データから広告取得（オフライン）");

        // Cached strings are parsed first so weights exist offline; a later download of changed
        // text overwrites them.
        if (PlayerPrefs.HasKey(DataManager.BANNER_AD_RATE))
        {
            ConvertDictionary(DataManager.BANNER_AD_RATE);
        }
        if (PlayerPrefs.HasKey(DataManager.VIDEO_AD_RATE))
        {
            ConvertDictionary(DataManager.VIDEO_AD_RATE);
        }
        if (PlayerPrefs.HasKey(DataManager.NATIVE_AD_RATE))
        {
            ConvertDictionary(DataManager.NATIVE_AD_RATE);
        }

        //--------------------------------------------------
        // 広告番号の取得
        //--------------------------------------------------
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Debug.Log("広告取得（オンライン）");

            // The three downloads run at once and each writes only its own key and dictionary, so
            // the order in which they finish does not matter.
            StartCoroutine(CheckAdNumCoroutine("banner", DataManager.BANNER_AD_RATE));
            StartCoroutine(CheckAdNumCoroutine("video", DataManager.VIDEO_AD_RATE));
            StartCoroutine(CheckAdNumCoroutine("native", DataManager.NATIVE_AD_RATE));
        }
    }

    /// <summary>
    /// Parses text of the form name:weight|name:weight, for example "admob:3|unityads:1" gives
    /// {admob=3, unityads=1}. The entries are built in a temporary dictionary, so a failure leaves
    /// the live one unchanged.
    /// </summary>
    void ConvertDictionary(string _key)
    {
        //--------------------------------------------------
        // 入手したプレイヤープレフスから辞書に格納
        //--------------------------------------------------
        //--- 入手したプレイヤープレフス
        var playerPrefsString = PlayerPrefs.GetString(_key);

        //--- 「|」と「:」で分割
        var splitString = playerPrefsString.Split('|');
        // Split returns at least one element even for an empty string, so the loop always runs; an
        // empty stored string has no ':' and falls into the catch.
        if (splitString.Length >= 1)
        {
            Dictionary<string, int> tempDict = new Dictionary<string, int>();

            //--- 辞書に格納
            try
            {
                for (int i = 0; i < splitString.Length; i++)
                {

                    // A segment without ':' throws IndexOutOfRangeException, a non-integer weight
                    // throws FormatException, and a repeated name throws ArgumentException from Add;
                    // in every case the old dictionary is kept and the bad string is dropped, so the
                    // next start fetches it again.
                    var key = splitString[i].Split(':')[0];
                    //--- もらってきた値で
                    var value = int.Parse(splitString[i].Split(':')[1]);

                    tempDict.Add(key, value);
                }
            }
            catch (System.Exception)
            {
                // With the key gone, the next successful download takes the first-run branch and
                // saves fresh text.
                PlayerPrefs.DeleteKey(_key);
                return;
            }

            // Only the three known keys are stored; any other key is parsed and then dropped.
            switch (_key)
            {
                case (DataManager.BANNER_AD_RATE):
                    dictBannerAdRate = tempDict;
                    break;
                case (DataManager.VIDEO_AD_RATE):
                    dictVideoAdRate = tempDict;
                    break;
                case (DataManager.NATIVE_AD_RATE):
                    dictNativeAdRate = tempDict;
                    break;
            }
        }
    }

    /// <summary>
    /// 広告データを読み込む
    /// </summary>
    IEnumerator CheckAdNumCoroutine(string _fileName, string _key)
    {
        // One request per config name; the using block disposes the request when the coroutine
        // ends.
        using (WWW www = new WWW("http://adconfig.example/" + "ojipockledx" + "/admin/" + _fileName))
        {
            //データが読み込まれるまで待機
            yield return www;

            //--- エラー次第で処理を分ける
            if (www.error == null)
            {
                //--- 初回（キーが存在しない場合）
                if (!PlayerPrefs.HasKey(_key))
                {
                    // The response is saved before parsing; ConvertDictionary drops it again if it
                    // does not parse.
                    PlayerPrefs.SetString(_key, www.text);
                    Debug.Log("初回、広告番号をネットから取得" + www.text);
                    ConvertDictionary(_key);
                }
                //--- 2回目以降
                else
                {
                    //--- 毎回チェック
                    if (www.text != PlayerPrefs.GetString(_key))
                    {
                        PlayerPrefs.SetString(_key, www.text);
                        Debug.Log("広告番号を更新" + www.text);
                        ConvertDictionary(_key);
                    }
                    else
                    {
                        Debug.Log("広告番号に変更がないため、何もしない" + www.text);
                    }
                }
            }
            else
            {
                // On a download error the cached weights stay in use.
                Debug.Log("エラー" + www.error);
            }
        }
    }

    #endregion

    #region 動画報酬

    //--- ランダムにADNWを決めて広告を呼ぶ
    public void WatchVideoAd_Pockle_FromButton()
    {
        // The video route is refused once the pockle list holds one or more entries; otherwise the
        // popups close and the camera sequence starts, which ends by playing the video.
        if (SingletonSerializedMonoBehaviour<PockleManager>.Instance.pockleList.Count >= 1)
        {
            GameManager.Instance.PopUpText(string.Empty, "ぽっくるは最大人数です");
        }
        else
        {
            GameManager.Instance.CloseAllPopUp();
            StartCoroutine(MoveToTVScreen());
        }
    }

    /// <summary>
    /// Hides the UI and locks the camera. It places the camera 10 units ahead of cameraPosObj along
    /// its forward axis, then over 2 seconds slerps it back to cameraPosObj while facing
    /// pocklePosObj and fading the TV screen from white to black. Only then does it request the
    /// video.
    /// </summary>
    public IEnumerator MoveToTVScreen()
    {
        GameManager.Instance.canvasUI.SetActive(false);

        MoveManager.Instance.cameraMode = DataManager.CameraMode.NoTouch;

        //--- ついでにぽっくる消す
        SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodMode(DataManager.GodMode.Out);

        HideBanner(); //--- まず呼んでおいてあとから表示するようにすれば、タイミングによってはバナー広告見えなくなるみたい

        Vector3 startPos = TVScreenTexture.Instance.cameraPosObj.transform.position + TVScreenTexture.Instance.cameraPosObj.transform.forward * 10f;
        Vector3 goalPos = TVScreenTexture.Instance.cameraPosObj.transform.position;

        MoveManager.Instance.CamParentTrans.transform.position = startPos;
        float timer = 0;
        var moveTime = 2;
        // The last frame can push rate past 1, for example timer 2.01 gives rate 1.005. Color.Lerp
        // and Vector3.Slerp both clamp t to 1, so the camera ends exactly at goalPos.
        while (timer <= moveTime)
        {
            MoveManager.Instance.CamParentTrans.LookAt(TVScreenTexture.Instance.pocklePosObj.transform.position);
            timer += Time.deltaTime;
            var rate = (timer / moveTime);

            //--- 真っ黒に
            TVScreenTexture.Instance.TVScreenMat.color = Color.Lerp(Color.white, Color.black, rate);

            MoveManager.Instance.CamParentTrans.transform.position = Vector3.Slerp(startPos, goalPos, rate);
            yield return null;
        }

        //--- 止める
        MoveManager.Instance.cameraMode = DataManager.CameraMode.Stop;

        WatchVideoAd(DataManager.RewardType.Pockle);


    }


    /// <summary>
    /// Counts the challenge and stores the reward type first, so GetReward knows what to grant even
    /// when the purchase branch calls it immediately.
    /// </summary>
    public void WatchVideoAd(DataManager.RewardType _adRewardType)
    {
        //--- チャレンジ関係
        ChallengeManager.Instance.AddAndCheckChallengeValue(ChallengeNumber.WatchAd);

        adRewardType = _adRewardType;
        isFailedUnityAds = false;
        isFailedAdMob = false;

        #region 動画スキップ本気
        //------------------------------------
        // 動画スキップ
        //------------------------------------
        if (PlayerPrefsEx.GetBool("IS_PURCHASED_REMOVE_VIDEO_ADS"))
        {
            GetReward();
        }
        else
        {
            // A network missing from the video config, or a config not yet loaded, weighs 0.
            var admobRate = SingletonSerializedMonoBehaviour<AdManager>.Instance.dictVideoAdRate.GetValueEx(AdName.admob, 0);
            var unityAdsRate = SingletonSerializedMonoBehaviour<AdManager>.Instance.dictVideoAdRate.GetValueEx(AdName.unityads, 0);
            var adfuriRate = SingletonSerializedMonoBehaviour<AdManager>.Instance.dictVideoAdRate.GetValueEx(AdName.adfuri, 0);
            string[] videoAddType = { AdName.unityads, AdName.admob, AdName.adfuri };
            int[] videoAddRate = { unityAdsRate, admobRate, adfuriRate };
            string adsName = SystemManager.Instance.GetRandomProbability(videoAddType, videoAddRate);
            Debug.Log("ADNWは"+adsName+"に決定");

            //---- チュートリアルの最初はUnityAds
            if (!PlayerPrefsEx.GetBool(DataManager.IS_FINISHED_UNITYADS_FIRST_VIEW))
            {
                adsName = AdName.unityads;
                PlayerPrefsEx.SetBool(DataManager.IS_FINISHED_UNITYADS_FIRST_VIEW,true);
            }

            // A returned name that matches none of the cases shows no video and grants nothing.
            switch (adsName)
            {
                case (AdName.unityads):
                    _UnityAds.ShowVideo();
                    break;
                case (AdName.admob):
                    _Admob.ShowVideo();
                    break;
                case (AdName.adfuri):
                    _Adfuri.ShowVideo();
                    break;
            }

            // Builds the label for the analytics event; a reward type not listed keeps the
            // fallback label.
            var adTypeName = "不明";
            switch (adRewardType)
            {
                case (DataManager.RewardType.Pockle):
                    adTypeName = "追加ぽっくる";
                    break;
                case (DataManager.RewardType.Decoration):
                    adTypeName = "無料グッズ";
                    break;
                case (DataManager.RewardType.Ticket):
                    adTypeName = "まほうチケット";
                    break;
                case (DataManager.RewardType.DoubleGodHeart):
                    adTypeName = "2倍神ぽっくるハート";
                    break;
                case (DataManager.RewardType.ReleaseCondition):
                    adTypeName = "出現条件";
                    break;
            }

            // The debug prefix keeps events from debug runs apart from real ones.
            var eventName = (DebugManager.Instance.isDebug ? "DEBUG_" : string.Empty) + "動画を視聴";
            var eventParams = new Dictionary<string, object>
            {
                {"報酬", adTypeName},
            };
            Analytics.CustomEvent(eventName, eventParams);
        }
        #endregion

        // Runs in both branches, so the banner is hidden even when the video is skipped.
        HideBanner();
    }

    /// <summary>
    /// Plays the coin sound, then grants according to adRewardType. The Ticket, ReleaseCondition
    /// and Decoration rewards each write a lock end time both to PlayerPrefs and to DataManager, so
    /// the field and the saved value stay equal.
    /// </summary>
    public void GetReward()
    {
        SoundManager.Instance.PlaySE(SoundManager.Instance.SE_coin);

        switch (adRewardType)
        {
            case (DataManager.RewardType.Pockle):
                //--- ダイアログ
                GameManager.Instance.PopUpText("視聴完了", "ぽっくるが現れました！");

                //--- ぽっくる表示
                SingletonSerializedMonoBehaviour<PockleManager>.Instance.LoadPockleToTVScreen();

                //--- ドリームラッシュおめでとう
                GameManager.Instance.isAddedVideoPockle = true;

                //--- なんか知らんけどちょっと待ってから画面を表示させる(フリーズバグ対策）
                DOTween.To(
                    () => TVScreenTexture.Instance.TVScreenMat.color,
                    color => TVScreenTexture.Instance.TVScreenMat.color = color,
                    Color.white,
                    2.0f)
                    .SetDelay(10);

                break;

            case (DataManager.RewardType.Ticket):

                //--- ReleaseConditionと違ってTimerは簡単だし自前でやる
                GameManager.Instance.OpenMenu(false);

                //--- ダイアログ
                TouchManager.Instance.CreateTicket(1);
                GameManager.Instance.PopUpText("視聴完了",
                    "チケットを1枚\n獲得しました！");

                // The lock ends 900 after currentTime, in currentTime's units; for example
                // currentTime 1000 gives 1900.
                var endTime = GameManager.Instance.currentTime + 900;
                PlayerPrefsEx.SetLong(DataManager.TIME_END_TICKET_LOCK, endTime);
                DataManager.Instance.timeEndTicketLock = endTime;

                break;

            case (DataManager.RewardType.ReleaseCondition):

                // Uses the pockle currently open in the zukan detail view.
                var nameEn = MessageManager.Instance.pockleData.nameEn[ZukanManager.Instance.detailPockleNum];

                // Only sets 1 when the name is missing, so an existing value is never overwritten.
                if (!SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictReleaseCondition.ContainsKey(nameEn))
                {
                    SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictReleaseCondition[nameEn] = 1;
                }
                PlayerPrefsEx.SetDictionary(DataManager.DICT_RELEASE_CONDITION, SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictReleaseCondition);

                //--- 図鑑の詳細ポキッの状態を更新
                ZukanManager.Instance.UpdateDetailContents(ZukanManager.Instance.detailPockleNum);

                //--- ダイアログ
                GameManager.Instance.PopUpWindow(GameManager.Instance.popupDetailPockle);

                // Reuses the endTime declared in the Ticket case, since switch sections share one
                // scope; this lock is 3600 after currentTime.
                endTime = GameManager.Instance.currentTime + 3600;
                PlayerPrefsEx.SetLong(DataManager.TIME_END_RELEASE_CONDITION_LOCK, endTime);
                DataManager.Instance.timeEndReleaseConditionLock = endTime;

                break;

            case (DataManager.RewardType.DoubleGodHeart):
                TouchManager.Instance.GetGodHeart(true);
                break;

            case (DataManager.RewardType.Decoration):

                //--- 登録
                var decoNameEn = MessageManager.Instance.decorationData.nameEn[DecorationManager.Instance.selectedItemNum];

                SoundManager.Instance.PlaySE(SoundManager.Instance.SE_coin);


                //--- 読み込んでいるdictionaryにグッズを追加
                SingletonSerializedMonoBehaviour<DecorationManager>.Instance.AddDataToDictionary(decoNameEn);
                SingletonSerializedMonoBehaviour<DecorationManager>.Instance.UpdateList();



                GameManager.Instance.PopUpText("交換完了", MessageManager.Instance.decorationData.nameJa[
                                                           DecorationManager.Instance.selectedItemNum] + "を\n手に入れました！");

                SingletonSerializedMonoBehaviour<DecorationManager>.Instance.CreateDecoration(decoNameEn);

                endTime = GameManager.Instance.currentTime + 3600;
                PlayerPrefsEx.SetLong(DataManager.TIME_END_DECO_LOCK, endTime);
                DataManager.Instance.timeEndDecoLock = endTime;

                break;
        }

    }
    #endregion

    #region バナー広告
    //-------------------------------------
    // ネイティブ広告
    //-------------------------------------
    public void ShowNative(bool _isPlay)
    {
        // Nothing happens until a native ad has loaded. Playing also needs the tutorial to be
        // finished and no remove-ads purchase, while hiding has no such checks.
        if (AdManager.Instance.isLoadedNativeAd)
        {
            //--------------------------------------------------------------------
            // ビームスプリッター
            // 　登場　:ネイティブ表示
            // 　それ以外:ネイティブ非表示
            //--------------------------------------------------------------------
            if (_isPlay)
            {
                if (PlayerPrefsEx.GetBool(DataManager.IS_FINISHED_TUTORIAL)
                    && !PlayerPrefsEx.GetBool("IS_PURCHASED_REMOVE_ADS"))
                {
                    _Adfuri.MoveNativePos();
                    _Adfuri.PlayNative();
                }
            }
            else
            {
                _Adfuri.HideNative();
            }
        }
    }

    /// <summary>
    /// 広告の表示（アプリ内広告削除を購入していない場合のみ）
    /// </summary>
    public void ShowBanner()
    {
        // A positive admob banner weight acts as an on switch, so a config without admob shows no
        // banner.
        if (PlayerPrefsEx.GetBool(DataManager.IS_FINISHED_TUTORIAL)
            && !PlayerPrefsEx.GetBool("IS_PURCHASED_REMOVE_ADS")
            && dictBannerAdRate.GetValueEx(AdName.admob, 0) > 0)
        {
            _Admob.ShowBanner();
        }
    }

    public void ShowSmartBanner()
    {
        if (PlayerPrefsEx.GetBool(DataManager.IS_FINISHED_TUTORIAL)
            && !PlayerPrefsEx.GetBool("IS_PURCHASED_REMOVE_ADS")
            && dictBannerAdRate.GetValueEx(AdName.admob, 0) > 0)
        {
            _Admob.ShowSmartBanner();
        }
    }

    /// <summary>
    /// 広告の非表示
    /// </summary>
    public void HideBanner()
    {
        // Hides both banner kinds and re-anchors radarBase to the top centre, 120 units down.
        _Admob.HideBanner();
        _Admob.HideSmartBanner();
        GameManager.Instance.radarBase.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
        GameManager.Instance.radarBase.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
        GameManager.Instance.radarBase.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -120);
    }
    #endregion

    #region インタースティシャル広告
    /// <summary>
    /// Unlike ShowBanner, there is no tutorial or purchase check here.
    /// </summary>
    public void ShowInters()
    {
        _Admob.ShowInters();
        HideBanner();
    }
    #endregion
}
