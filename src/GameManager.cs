/*
 * Runs the main loop of a park game as a scene-wide singleton. At start it restores the saved
 * level, points and currencies from PlayerPrefs. After loading it ticks once a second to refresh
 * clocks, pockle spawn timers and item timers, and each frame it counts the shown values up toward
 * the real ones so gains animate. Each counter has a temp twin: the add methods raise only the
 * real value after a delay, Update walks the twin toward it, and the remove methods set both at
 * once. It also switches canvases, animates pop-ups and menu bars with DOTween, and sends menu
 * tabs and level results to the other managers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.Analytics;
using System;

/// <summary>
/// Other scripts reach the single instance through
/// SingletonMonoBehaviour&lt;GameManager&gt;.Instance or GameManager.Instance. The non-ReadOnly
/// object fields are scene references set in the Inspector.
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
    //--------------------
    // 定数
    //--------------------
    [Header("【定数】")]
    public static int time_interval = 60;
    public static int max_heart_value = 50;
    public static int rankup_interval = 5;
    public static int rankup_limit = 10;

    //--------------------
    // フラグ
    //--------------------
    [Header("【フラグ】")]
    [ReadOnly] public bool isAppearNewPockle;
    /// <summary>
    /// Set at the start of InitialLoad. Until it is true, Update only handles the back key, and
    /// UpdateNextTime never spawns a new batch of pockles.
    /// </summary>
    [ReadOnly] public bool isInitialLoaded;
    /// <summary>
    /// Re-entry guard for OpenMenu. It stays true until the bar slide tween completes, so a second
    /// open or close during the 0.4 s slide is ignored.
    /// </summary>
    [ReadOnly] public bool isOpeningMenu;
    /// <summary>
    /// While true, UpdatePockleValue does not show the ad-pockle button when the list is empty;
    /// UpdatePockleValue clears it once the pockle count equals the level's maximum.
    /// </summary>
    [ReadOnly] public bool isAddedVideoPockle;
    /// <summary>
    /// Screen size captured in Start before any halving, so both resolution toggles restore or
    /// halve from the same base rather than halving an already halved size.
    /// </summary>
    [ReadOnly] public Vector2 originalResolution;
    /// <summary>
    /// Menu tab last chosen in OpenCanvas; OpenMenu reopens this tab and falls back to Magic when
    /// it is None.
    /// </summary>
    [ReadOnly] public DataManager.CanvasMode canvasMode;

    //--------------------
    // ゲーム内数値
    //--------------------
    [Header("【ゲーム内数値】")]
    [ReadOnly] public long currentTime;
    /// <summary>
    /// Seconds left until the stored full time, as returned by GetRestTime; UpdateNextTime adds one
    /// after drawing the meter when it is not negative, and a negative value means the full time
    /// has passed.
    /// </summary>
    [ReadOnly] public long restTime;
    [ReadOnly] public int level;
    [ReadOnly] public int levelPoint;
    /// <summary>
    /// Points needed to leave the current level, taken from DataManager.levelUpPoint[level], or
    /// 4000 once level is past the end of that table; it is also the divisor of the gauge fill.
    /// </summary>
    [ReadOnly] public int nextLevelUpPoint;
    /// <summary>
    /// Shown twin of levelPoint that drives the gauge; a level-up subtracts the threshold from
    /// both, so the gauge restarts from the carried remainder.
    /// </summary>
    [ReadOnly] public int tempLevelPoint;
    /// <summary>
    /// Real heart count; AddHeart raises it after a delay and RemoveHeart lowers it together with
    /// the saved value.
    /// </summary>
    [ReadOnly] public int heart;
    /// <summary>
    /// Value printed in heartText and subHeartText; Update raises it toward heart, and RemoveHeart
    /// copies heart into it because the count-up only moves upward.
    /// </summary>
    [ReadOnly] public int tempHeart;
    [ReadOnly] public int goldHeart;
    [ReadOnly] public int tempGoldHeart;
    [ReadOnly] public int ticket;
    [ReadOnly] public int tempTicket;
    [ReadOnly] public float nearPockleDist;

    //--------------------
    // ゲーム内オブジェクト
    //--------------------
    [Header("【ゲーム内オブジェクト】")]
    [ReadOnly] public GameObject nearPockle;//一番近いポックルを格納
    [ReadOnly] public GameObject farPockle;//一番遠いポックルを格納
    public GameObject fountainDavid;//噴水(ダビデ像)
    public GameObject fountainGod;//噴水(ゴッド)

    //--------------------
    // パーティクル
    //--------------------
    [Header("【パーティクル】")]
    public GameObject partcleEffectLine;
    //--------------------
    // 格納フォルダ
    //--------------------
    [Header("【格納フォルダ】")]
    public GameObject treeBox;
    public GameObject bushBox;
    public GameObject carBox;
    public GameObject posAngleFixed;//RotateManager格納
    public GameObject pockleBox;
    public GameObject foodBox;

    //--------------------
    // Canvas
    //--------------------
    [Header("【Canvas】")]
    public GameObject canvasUI;
    public GameObject canvasLevelUp;
    public GameObject canvasWatch;
    public GameObject canvasScreenShot;
    public GameObject canvasMenu;
    public GameObject canvasDecoration;
    public GameObject canvasMagic;
    public GameObject canvasZukan;
    public GameObject canvasChallenge;
    public GameObject canvasShop;
    public GameObject canvasSetting;
    public GameObject canvasWebView;
    public GameObject canvasTitle;
    public GameObject canvasAd;
    public GameObject canvasPopUp;

    //--------------------
    // バッジ
    //--------------------
    [Header("【バッジ】")]
    public GameObject menuButtonBudge;
    public GameObject challengeTabBudge;
    public GameObject zukanTabBudge;
    public GameObject zukanTabNewBudge;
    public GameObject decorationTabNewBudge;

    [Header("レーダー")]
    public GameObject radarBase;
    public Image radarPockleImage;
    public RectTransform radarPockleRect;
    [ReadOnly] public int radarNum;
    public Image meterCircle;
    public Image meterCircleFull;
    public TextMeshProUGUI nextTimeText;
    public TextMeshProUGUI pockleValueText;

    [Header("時計")]
    public GameObject hourHand;
    public GameObject minuteHand;
    public TextMeshProUGUI timeText;

    //--------------------
    // UI
    //--------------------
    [Header("【UI】")]
    public GameObject addVideoPockleButton;
    public TextMeshProUGUI levelText;
    public Image levelGauge;
    public TextMeshProUGUI heartText;
    public TextMeshProUGUI subHeartText;
    public TextMeshProUGUI goldHeartText;
    public TextMeshProUGUI subGoldHeartText;
    public TextMeshProUGUI ticketText;
    public TextMeshProUGUI subTicketText;
    public TextMeshProUGUI popUpMessageTitle;
    public TextMeshProUGUI popUpMessageText;
    public TextMeshProUGUI bigPockleEffectText;
    public TextMeshProUGUI doubleCoinEffectText;
    public TextMeshProUGUI getWaitingBonusText;

    [Header("-Watch-")]
    public TextMeshProUGUI followText;
    public GameObject cameraBtn;

    [Header("-Title-")]
    public TextMeshProUGUI tapToStartText;
    public TextMeshProUGUI userIDText;

    [Header("-Menu-")]
    public TextMeshProUGUI menuTitleText;
    /// <summary>
    /// menuBars[0] is the top bar and menuBars[1] the bottom bar that OpenMenu slides.
    /// ChangeMenuTab colours every bar with menuBarColor[tab number], so menuBarColor needs an
    /// entry for each CanvasNumber passed in.
    /// </summary>
    public GameObject[] menuBars;
    public Color[] menuBarColor;
    public Image[] menuTabs;
    public Sprite[] menuTabSprite;

    [Header("-PopUp-")]
    public GameObject popupCloseButton;
    public GameObject popupMessage;
    public GameObject popupDetailPockle;
    public GameObject popupReleasePockleCondition;
    public GameObject popupDecorationShop;
    public GameObject popupMagicShop;
    public GameObject popupGetWaitingBonus;
    public GameObject popUpAddVideoPockle;
    public GameObject popupNotificationSetting;
    public GameObject popupPerformanceSetting;
    public GameObject popupQuitApp;
    public GameObject popupChoice;

    [Header("-選択肢ポップアップ-")]
    public Button choiceYesButton;
    public Button choiceNoButton;
    public TextMeshProUGUI choiceTitleText;
    public TextMeshProUGUI choiceMessageText;

    [Header("-LevelUp-")]
    public GameObject levelUpTitleTextBox;
    public GameObject levelCloseBtn;
    public GameObject[] levelUpCards;
    public TextMeshProUGUI levelupCardValueText;

    [Header("-Shop-")]
    public GameObject shopScrollView;

    [Header("-Setting-")]
    public Toggle notificationSettingToggle;
    public GameObject notificationSettingWindow;
    public TextMeshProUGUI fpsText;
    public GameObject fpsToggle;
    public GameObject resolutionToggle;

    //--------------------
    // カメラ
    //--------------------
    [Header("【カメラ】")]
    public Camera UICamera;
    /// <summary>
    /// Paired by index with closeObjs: entry i is shown while area i is still locked by level.
    /// CheckGroundTag reads closeObjs[1] to closeObjs[5] to decide whether ground tagged Area1 to
    /// Area5 can be used.
    /// </summary>
    public GameObject[] closeTexts;
    public GameObject[] closeObjs;

    //--------------------
    // テクスチャ
    //--------------------
    [Header("【テクスチャ】")]
    public Texture[] carColor;

    //--------------------
    // プレファブ
    //--------------------
    [Header("【プレファブ】")]
    public GameObject[] treePrefab;
    public GameObject bushPrefab;
    /// <summary>
    /// CreateFood indexes this with a food tier from 0 to 4, so five entries are needed once level
    /// reaches 19.
    /// </summary>
    public GameObject[] foodPrefab;

    //--------------------
    // スプライト
    //--------------------
    [Header("【スプライト】")]
    public Sprite blueBtnSprite;
    public Sprite pinkBtnSprite;
    public Sprite yellowBtnSprite;
    public Sprite grayBtnSprite;



    /// <summary>
    /// Sums Time.deltaTime. Update takes off one whole second per tick rather than resetting to
    /// zero, so the leftover fraction carries over and the once-a-second work does not drift.
    /// </summary>
    private float timer = 0;//時間管理用
    /// <summary>
    /// Set when notifications are switched on without OS permission; the next CloseAllPopUp clears
    /// it and opens the app's settings page.
    /// </summary>
    private bool isMoveToSettingApp;
    /// <summary>
    /// Reused scale for the radar icon; only x and y change, and z stays 1 so the icon is not
    /// flattened.
    /// </summary>
    private Vector3 radarScale = new Vector3(0, 0, 1);

    void Start()
    {
        Debug.Log("GameManagerのStart");
        // Unity logging follows DebugManager.isDebug, so every Debug.Log and LogError in this
        // class prints nothing when that flag is false.
        UnityEngine.Debug.unityLogger.logEnabled = SingletonMonoBehaviour<DebugManager>.Instance.isDebug;
        
        // Taken before the halving below, so the resolution toggles always work from the full
        // size.
        originalResolution = new Vector2(Screen.width, Screen.height);
        if (!PlayerPrefsEx.GetBool(DataManager.SETTING_RESOLUTION))
        {
            // When SETTING_RESOLUTION reads false, the screen starts at half width and half height
            // in full screen. MoveManager.ChangeSpeedModifier is called after every resolution
            // change in this class.
            Screen.SetResolution(Screen.width / 2, Screen.height / 2, true);
        }
        SingletonMonoBehaviour<MoveManager>.Instance.ChangeSpeedModifier();
        // vSyncCount must be 0 for Application.targetFrameRate to take effect; the target is 60
        // with SETTING_FPS on and 30 otherwise.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = PlayerPrefsEx.GetBool(DataManager.SETTING_FPS) ? 60 : 30;

        isAppearNewPockle = false;
        isInitialLoaded = false;
        isOpeningMenu = false;

        level = PlayerPrefs.GetInt(DataManager.LEVEL);
        levelPoint = PlayerPrefs.GetInt(DataManager.LEVEL_POINT);
        // Each temp twin starts equal to its real value so nothing counts up when the game
        // launches.
        tempLevelPoint = levelPoint;
        heart = PlayerPrefs.GetInt(DataManager.HEART);
        tempHeart = heart;
        goldHeart = PlayerPrefs.GetInt(DataManager.GOLD_HEART);
        tempGoldHeart = goldHeart;
        ticket = PlayerPrefs.GetInt(DataManager.TICKET);
        tempTicket = ticket;
        // Restores the distance challenge value from its slot in the saved challenge array;
        // OpenCanvas writes it back to the same slot when the challenge tab opens.
        SingletonMonoBehaviour<ChallengeManager>.Instance.moveDist = PlayerPrefsEx.GetIntArray(DataManager.ARRAY_CHALLENGE_VALUE)[ChallengeNumber.MoveDistance];
        // Past the end of the threshold table, every further level needs 4000 points.
        if (level >= SingletonMonoBehaviour<DataManager>.Instance.levelUpPoint.Length)
        {
            nextLevelUpPoint = 4000;
        }
        else
        {
            nextLevelUpPoint = SingletonMonoBehaviour<DataManager>.Instance.levelUpPoint[level];
        }

        UpdateLevelInfo();
        UpdatePointInfo();

        // The pop-up canvas starts invisible with every child off; PopUpWindow fades the canvas in
        // only when its alpha is 0, so this start value matters.
        canvasPopUp.GetComponent<CanvasGroup>().alpha = 0;
        canvasPopUp.SetActive(false);
        foreach (Transform child in canvasPopUp.transform)
        {
            if (child.gameObject.activeSelf)
            {
                child.gameObject.SetActive(false);
            }
        }

        SingletonSerializedMonoBehaviour<DecorationManager>.Instance.CreateList();
        SingletonMonoBehaviour<WeatherManager>.Instance.GetCurrentTime();
        SingletonMonoBehaviour<WeatherManager>.Instance.ChangeWeaterBasedOnTime(true, 720);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SingletonMonoBehaviour<SoundManager>.Instance.BGM_title);
        
        //通知初期化
        if (PlayerPrefsEx.GetBool(DataManager.IS_ASKED_NOTIFICATION))
        {
            // Notifications are initialised only if the player has already been asked once;
            // DataManager records that this was done.
            UniLocalNotification.Initialize();
            SingletonMonoBehaviour<DataManager>.Instance.isInitializedLocalNotification = true;
        }

        // Locked-area barriers must match the loaded level before the player sees the park.
        ChangeActiveKeepOut();

        if (PlayerPrefs.HasKey(DataManager.USER_ID))
        {
            userIDText.text = "ID:" + PlayerPrefs.GetString(DataManager.USER_ID);
        }
        else
        {
            userIDText.text = string.Empty;
        }

        // Completing everything swaps the fountain statue; exactly one of the two fountains is
        // active.
        if (PlayerPrefsEx.GetBool(DataManager.IS_COMPLETED_ALL))
        {
            fountainGod.SetActive(true);
            fountainDavid.SetActive(false);
        }
        else
        {
            fountainGod.SetActive(false);
            fountainDavid.SetActive(true);
        }

        // Title screen comes last; the first tap leads to OpenTitle(false), which starts
        // InitialLoad.
        OpenTitle(true);
    }
    



    /// <summary>
    /// Coroutine started once from OpenTitle(false). StartCoroutine runs the body up to the first
    /// yield straight away, so isInitialLoaded is already true when OpenTitle continues. The yields
    /// spread decoration setup, food spawning and pockle loading over separate frames.
    /// </summary>
    IEnumerator InitialLoad()
    {
        if (isInitialLoaded == false)
        {
            isInitialLoaded = true;

            SingletonSerializedMonoBehaviour<DecorationManager>.Instance.CreateInitialDecorationArray();
            yield return null;

            CreateFood();
            yield return null;

            SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodMode(DataManager.GodMode.Out);
            // Rebuilds as many pockles as REST_POCKLE_VALUE holds; zero or less creates none, and
            // UpdateNextTime then decides whether a new batch is due.
            if (PlayerPrefs.GetInt(DataManager.REST_POCKLE_VALUE) > 0)
            {
                for (int j = 1; j <= PlayerPrefs.GetInt(DataManager.REST_POCKLE_VALUE); j++)
                {
                    SingletonSerializedMonoBehaviour<PockleManager>.Instance.LoadPockle();
                }
            }
            UpdateNextTime();
            yield return null;

            // The main UI fades in here only when the tutorial is finished (tutorialNum 100 or
            // more) and no new-pockle sequence is running.
            if(!isAppearNewPockle && SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum >= 100)
            {
                StartCoroutine(SystemManager.FadeCanvasGrounp(canvasUI.GetComponent<CanvasGroup>(), 0.5f, 1, true));
            }
        }
    }

    /// <summary>
    /// Shows the barrier and label of every area index at or above the ground rank. Example: level
    /// 5 gives rank 3, so indices 0 to 2 are hidden and 3 upward stay visible. closeObjs is read
    /// with the same index as closeTexts, so it must be at least as long.
    /// </summary>
    public void ChangeActiveKeepOut()
    {
        int rank = GetGroundRank(level);

        for (int i = 0; i < closeTexts.Length; i++)
        {
            if (closeTexts[i] != null)
            {
                closeTexts[i].SetActive(i >= rank);
            }
            if (closeObjs[i] != null)
            {
                closeObjs[i].SetActive(i >= rank);
            }
        }
    }

    /// <summary>
    /// The back key works even on the title screen. After loading, nothing else runs while
    /// tutorialNum is 3 or less.
    /// </summary>
    void Update()
    {
        AndroidBack();

        if (isInitialLoaded)
        {
            if (SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum <= 3)
            {
                return;
            }

            //レーダー更新
            UpdateRadar();

            //タイマー更新
            timer += Time.deltaTime;
            // Work that only needs one-second resolution runs here, not every frame.
            if (timer >= 1)
            {
                timer -= 1;

                //最寄りのポックル検索
                SingletonSerializedMonoBehaviour<PockleManager>.Instance.SearchNearPockle();

                //時刻更新
                currentTime = System.DateTime.UtcNow.Ticks / 10000000;

                //次のポックル出現までの時間を更新
                UpdateNextTime();

                //アイテム有効時間UI更新
                UpdateTimerText();

                //天気取得
                SingletonMonoBehaviour<WeatherManager>.Instance.GetCurrentTime();
            }

            //パラメータ獲得演出
            if (tempHeart < heart || tempGoldHeart < goldHeart || tempLevelPoint < levelPoint || tempTicket < ticket)
            {
                // The step size shrinks as the gap closes. Example: heart 1500 and tempHeart 0
                // rise by 100 a frame until the gap is 1000 (5 frames), by 10 until it is 100 (90
                // frames), then by 1 for the last 100 frames. Gold hearts and level points use the
                // same steps; tickets always rise by one.
                if (tempHeart < heart)
                {
                    if (heart - tempHeart > 1000)
                    {
                        tempHeart += 100;
                    }
                    else if (heart - tempHeart > 100)
                    {
                        tempHeart += 10;
                    }
                    else
                    {
                        tempHeart += 1;
                    }
                }
                if (tempGoldHeart < goldHeart)
                {
                    if (goldHeart - tempGoldHeart > 1000)
                    {
                        tempGoldHeart += 100;
                    }
                    else if (goldHeart - tempGoldHeart > 100)
                    {
                        tempGoldHeart += 10;
                    }
                    else
                    {
                        tempGoldHeart += 1;
                    }
                }
                if (tempLevelPoint < levelPoint)
                {
                    if (levelPoint - tempLevelPoint > 1000)
                    {
                        tempLevelPoint += 100;
                    }
                    else if (levelPoint - tempLevelPoint > 100)
                    {
                        tempLevelPoint += 10;
                    }
                    else
                    {
                        tempLevelPoint += 1;
                    }
                    // Levelling up is tied to the displayed points, so the gauge visibly reaches
                    // the right end first. The overflow is kept: with a threshold of 100, a
                    // displayed 105 and a real 130, they become 5 and 30 and LevelUp stores 30.
                    if (tempLevelPoint >= nextLevelUpPoint)
                    {
                        tempLevelPoint -= nextLevelUpPoint;
                        // Points not yet counted up stay in levelPoint and go on counting.
                        levelPoint -= nextLevelUpPoint;
                        //ゲージが右に到着したときにLEVEL UP
                        LevelUp();
                    }
                }
                if (tempTicket < ticket)
                {
                    tempTicket += 1;
                }
                // Redrawn every frame while any twin still lags, and not at all once every twin
                // has caught up.
                UpdatePointInfo();
            }
        }
    }

    /// <summary>
    /// Unity reports the Android back button as Escape. Back is handled in a fixed order: open
    /// pop-ups, web view, decoration delete view, decoration editor, menu, and finally a quit
    /// prompt.
    /// </summary>
    void AndroidBack()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            var isPopUp = false;

            foreach (Transform child in canvasPopUp.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    //ボーナス獲得文は無視
                    if (child.gameObject == popupGetWaitingBonus)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_error);
                        return;
                    }

                    //選択肢ポップアップの場合は無視
                    if(child.gameObject == popupChoice)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_error);
                        return;
                    }

                    // The close button sits under the pop-up canvas but does not count as an open
                    // pop-up by itself.
                    if (child.gameObject != popupCloseButton)
                    {
                        isPopUp = true;
                    }
                }
            }
            if (isPopUp)
            {
                CloseAllPopUp();
            }
            else if (canvasWebView.activeSelf)
            {
                SingletonMonoBehaviour<WebViewManager>.Instance.CloseWebView();
            }
            else if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.deleteView.activeSelf)
            {
                SingletonSerializedMonoBehaviour<DecorationManager>.Instance.CloseDeleteView();
            }
            else if (SingletonSerializedMonoBehaviour<DecorationManager>.Instance.editView.activeSelf)
            {
                SingletonSerializedMonoBehaviour<DecorationManager>.Instance.SetCancel();
            }
            else if (canvasMenu.activeSelf)
            {
                OpenMenu(false);
            }
            else
            {
                // The camera is stopped before the quit prompt appears.
                SingletonMonoBehaviour<MoveManager>.Instance.cameraMode = DataManager.CameraMode.Stop;
                PopUpWindow(popupQuitApp);
            }
        }
    }

    /// <summary>
    /// Reads the level from PlayerPrefs rather than the level field, so it must run after LevelUp
    /// has saved the new level. The number is padded to two digits, for example 7 shows as Lv.07.
    /// </summary>
    public void UpdateLevelInfo()
    {
        var _level = PlayerPrefs.GetInt(DataManager.LEVEL);
        levelText.text = "Lv." + string.Format("{0:D2}", _level);
    }
    /// <summary>
    /// Shows the temp twins, not the real values, so the text and gauge follow the count-up in
    /// Update. The gauge fill is tempLevelPoint divided by nextLevelUpPoint, for example 30 of 100
    /// gives 0.3.
    /// </summary>
    public void UpdatePointInfo()
    {
        heartText.text = tempHeart.ToString();
        subHeartText.text = tempHeart.ToString();

        goldHeartText.text = tempGoldHeart.ToString();
        subGoldHeartText.text = tempGoldHeart.ToString();

        levelGauge.fillAmount = (float)tempLevelPoint / nextLevelUpPoint;

        ticketText.text = tempTicket.ToString();
        subTicketText.text = tempTicket.ToString();
    }
    /// <summary>
    /// Shows the current pockle count against the level's maximum and switches the radar, the
    /// ad-pockle button and the banner on whether any pockle is left. With none left, the count
    /// text is cleared and the banner shows. The button appears only after the tutorial and only if
    /// it has not already been used.
    /// </summary>
    public void UpdatePockleValue()
    {
        var _restPockle = SingletonSerializedMonoBehaviour<PockleManager>.Instance.pockleList.Count;
        var _maxPockle = GetMaxPockleValue(level);
        pockleValueText.text = _restPockle + "/" + _maxPockle;

        //広告ぽっくるボタン
        if (_restPockle == 0)
        {
            if (!isAddedVideoPockle && SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum >= 100)
            {
                addVideoPockleButton.SetActive(true);
            }
            SingletonSerializedMonoBehaviour<AdManager>.Instance.ShowBanner();
            //ポックルの数
            pockleValueText.text = string.Empty;
            //レーダー
            radarPockleImage.gameObject.SetActive(false);
        }
        else
        {
            //レーダー
            radarPockleImage.gameObject.SetActive(true);
            //広告ポックルボタン
            addVideoPockleButton.SetActive(false);
            //広告バナー
            SingletonSerializedMonoBehaviour<AdManager>.Instance.HideBanner();
        }

        // Reaching the full count again lets the ad-pockle button appear the next time the list
        // empties.
        if (_restPockle == _maxPockle)
        {
            isAddedVideoPockle = false;
        }
    }

    /// <summary>
    /// Update calls this when the shown points reach the threshold, after levelPoint has already
    /// lost the threshold, so the saved LEVEL_POINT is the carried remainder.
    /// </summary>
    public void LevelUp()
    {
        PlayerPrefs.SetInt(DataManager.LEVEL_POINT, levelPoint);
        // The new level is written first and read back, so the level field and UpdateLevelInfo
        // both see the saved value.
        PlayerPrefs.SetInt(DataManager.LEVEL, PlayerPrefs.GetInt(DataManager.LEVEL) + 1);
        level = PlayerPrefs.GetInt(DataManager.LEVEL);

        if (level >= SingletonMonoBehaviour<DataManager>.Instance.levelUpPoint.Length)
        {
            nextLevelUpPoint = 4000;
        }
        else
        {
            nextLevelUpPoint = SingletonMonoBehaviour<DataManager>.Instance.levelUpPoint[level];
        }

        ChangeActiveKeepOut();

        // Each card shows only if its value differs between the old and new level. Example:
        // reaching level 3 moves the ground rank from 1 to 2 and shows card 0. Reaching level 4
        // raises the maximum pockles from 2 to 3 and shows card 1 with the new count of 3.
        bool isGroundUp = GetGroundRank(level - 1) == GetGroundRank(level) ? false : true;
        bool isValueUp = GetMaxPockleValue(level - 1) == GetMaxPockleValue(level) ? false : true;
        if (isValueUp)
        {
            levelupCardValueText.text = "<size=38>出現数が</size>\n<color=#FF4D84FF>" + GetMaxPockleValue(level) + "人</color>に\nアップ";
        }
        bool isNewDeco = SingletonSerializedMonoBehaviour<DecorationManager>.Instance.CheckNewBudge();

        levelUpCards[0].SetActive(isGroundUp);
        levelUpCards[1].SetActive(isValueUp);
        levelUpCards[2].SetActive(isNewDeco);
        // Cards 3 and 4 appear from level 4 onward, the same level from which closing the level-up
        // canvas grants 10 gold hearts and a ticket.
        levelUpCards[3].SetActive(level >= 4);
        levelUpCards[4].SetActive(level >= 4);

        OpenLevelUpCanvas(true);

        UpdateLevelInfo();
        UpdatePointInfo();

        SingletonSerializedMonoBehaviour<AdManager>.Instance.HideBanner();

        //アナリティクス
        string evName = (SingletonMonoBehaviour<DebugManager>.Instance.isDebug ? "DEBUG_" : string.Empty) + "レベルアップ";
        Dictionary<string, object> evParams = new Dictionary<string, object>
        {
            { "レベル", level },
        };
        Analytics.CustomEvent(evName, evParams);
    }

    /// <summary>
    /// Invoke finds the method by its name string, so InvokeAddHeart must keep that exact name. The
    /// 0.8 s delay holds the increase back before the count-up starts.
    /// </summary>
    public void AddHeart()
    {
        Invoke("InvokeAddHeart", 0.8f);
    }
    public void InvokeAddHeart()
    {
        // Only the fields in memory change here. Each heart gain also adds 10 level points, which
        // can lead to a level-up once the shown points catch up.
        heart += 10;
        levelPoint += 10;
    }

    public void AddGoldHeart()
    {
        Invoke("InvokeAddGoldHeart", 0.8f);
    }
    public void InvokeAddGoldHeart()
    {
        goldHeart += 10;
    }

    /// <summary>
    /// Lowers the saved value and the field separately, then sets tempHeart equal to heart because
    /// Update never counts a twin down.
    /// </summary>
    public void RemoveHeart(int _value)
    {
        PlayerPrefs.SetInt(DataManager.HEART, PlayerPrefs.GetInt(DataManager.HEART) - _value);
        heart -= _value;
        tempHeart = heart;
        SingletonMonoBehaviour<GameManager>.Instance.UpdatePointInfo();
    }
    /// <summary>
    /// Works like RemoveHeart, and also reduces the purchased gold-heart counter when the device is
    /// online.
    /// </summary>
    public void RemoveGoldHeart(int _value)
    {
        PlayerPrefs.SetInt(DataManager.GOLD_HEART, PlayerPrefs.GetInt(DataManager.GOLD_HEART) - _value);
        goldHeart -= _value;
        tempGoldHeart = goldHeart;
        SingletonMonoBehaviour<GameManager>.Instance.UpdatePointInfo();

        //オフラインの場合は課金に使用しない
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            // The purchased counter falls by the smaller of the amount spent and its own value.
            // Example: 3 purchased and 5 spent reduces it by 3 to 0, and the event reports 3.
            var purchasedValue = PlayerPrefs.GetInt("GOLD_HEART_PURCHASED");
            if (purchasedValue > 0)
            {
                var _clampValue = 0;
                if (purchasedValue >= _value)
                {
                    _clampValue = _value;
                }
                else
                {
                    _clampValue = purchasedValue;
                }
                PlayerPrefs.SetInt("GOLD_HEART_PURCHASED", PlayerPrefs.GetInt("GOLD_HEART_PURCHASED") - _clampValue);

                //アナリティクス
                string evName = (SingletonMonoBehaviour<DebugManager>.Instance.isDebug ? "DEBUG_" : string.Empty) + "課金 (金のハート)";
                Dictionary<string, object> evParams = new Dictionary<string, object>
                {
                    { "使用ポイント数", _clampValue },
                };
                Analytics.CustomEvent(evName, evParams);
            }
        }
    }

    /// <summary>
    /// Delayed by 0.8 s through Invoke by name, like AddHeart; the ticket twin then rises by one
    /// each frame.
    /// </summary>
    public void AddTicket()
    {
        Invoke("InvokeAddTicket", 0.8f);
    }
    public void InvokeAddTicket()
    {
        ticket += 1;
    }

    /// <summary>
    /// Same pattern as RemoveGoldHeart, applied to tickets and the TICKET_PURCHASED counter.
    /// </summary>
    public void RemoveTicket(int _value)
    {
        PlayerPrefs.SetInt(DataManager.TICKET, PlayerPrefs.GetInt(DataManager.TICKET) - _value);
        ticket -= _value;
        tempTicket = ticket;
        SingletonMonoBehaviour<GameManager>.Instance.UpdatePointInfo();

        //オフラインの場合は課金に使用しない
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            var purchasedValue = PlayerPrefs.GetInt("TICKET_PURCHASED");
            if (purchasedValue > 0)
            {
                var _clampValue = 0;
                if (purchasedValue >= _value)
                {
                    _clampValue = _value;
                }
                else
                {
                    _clampValue = purchasedValue;
                }
                PlayerPrefs.SetInt("TICKET_PURCHASED", PlayerPrefs.GetInt("TICKET_PURCHASED") - _clampValue);

                //アナリティクス
                string evName = (SingletonMonoBehaviour<DebugManager>.Instance.isDebug ? "DEBUG_" : string.Empty) + "課金 (まほうチケット)";
                Dictionary<string, object> evParams = new Dictionary<string, object>
                {
                    { "使用枚数", _clampValue },
                };
                Analytics.CustomEvent(evName, evParams);
            }
        }
    }

    /// <summary>
    /// Turns off every main canvas it lists and then turns on the one requested. The screenshot,
    /// web view, ad and pop-up canvases are not touched here.
    /// </summary>
    public void ChangeCanvas(GameObject _canvas)
    {
        canvasUI.SetActive(false);
        canvasLevelUp.SetActive(false);
        canvasWatch.SetActive(false);
        canvasMagic.SetActive(false);
        canvasDecoration.SetActive(false);
        canvasSetting.SetActive(false);
        canvasChallenge.SetActive(false);
        canvasShop.SetActive(false);
        canvasZukan.SetActive(false);
        canvasMenu.SetActive(false);
        canvasTitle.SetActive(false);

        _canvas.SetActive(true);

        // The menu canvas holds these six tab canvases, so it is turned back on whenever one of
        // them is shown.
        if (_canvas == canvasMagic || _canvas == canvasChallenge || _canvas == canvasZukan || _canvas == canvasDecoration || _canvas == canvasSetting || _canvas == canvasShop)
        {
            canvasMenu.SetActive(true);
        }

        // The background blur is on for every canvas except the main UI and the watch view.
        SingletonMonoBehaviour<SystemManager>.Instance.SetBlur(!(_canvas == canvasUI || _canvas == canvasWatch));
    }

    /// <summary>
    /// Passing true shows the title and starts the blinking prompt. Passing false is the
    /// tap-to-start path: on the first call it starts loading, sets the weather and music, and
    /// fades out the title and blur.
    /// </summary>
    public void OpenTitle(bool _open)
    {
        if (_open)
        {
            ChangeCanvas(canvasTitle);
            // Fades the prompt to transparent and back forever (Yoyo with -1 loops); the DOKill in
            // the close branch stops it.
            tapToStartText.DOColor(new Color(1, 1, 1, 0), 1.4f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            //初回起動ならデータロード
            if (!isInitialLoaded)
            {
                // Starting InitialLoad sets isInitialLoaded at once, so later calls skip this
                // whole block and only stop the prompt tween.
                StartCoroutine(InitialLoad());
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_ducks[3]);

                int _time = SingletonMonoBehaviour<WeatherManager>.Instance.time;
                SingletonMonoBehaviour<WeatherManager>.Instance.ChangeWeaterBasedOnTime(true, _time);
                SingletonMonoBehaviour<WeatherManager>.Instance.ChangeButterflyTex();

                StartCoroutine(SystemManager.FadeCanvasGrounp(canvasTitle.GetComponent<CanvasGroup>(), 0f, 1, false));
                StartCoroutine(SystemManager.FadeBlur(5, 0, 0f, 1f, false));

                if (PlayerPrefsEx.GetBool(DataManager.IS_FINISHED_TUTORIAL))
                {
                    // A WeatherManager.time from 360 up to 1079 picks the noon music and anything
                    // else picks the night music, cross-faded over 2 seconds. A new player goes
                    // into the tutorial instead.
                    StartCoroutine(SingletonMonoBehaviour<SoundManager>.Instance.FadeOutChangeBGM(_time >= 360 && _time < 1080 ? SingletonMonoBehaviour<SoundManager>.Instance.BGM_noon : SingletonMonoBehaviour<SoundManager>.Instance.BGM_night, 2));
                    CheckCanExchangeDecoration();
                }
                else
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.StartTutorial();
                }

                // The ad SDK is initialised on the first tap, not in Start.
                SingletonSerializedMonoBehaviour<AdManager>.Instance._Adfuri.AdfuriInit();
                SingletonSerializedMonoBehaviour<AdManager>.Instance._Adfuri.SetNativeSize();
            }
            tapToStartText.DOKill();
        }  
    }
    /// <summary>
    /// Slides the top and bottom bars in or out. Opening routes to the remembered tab; closing
    /// returns to the main UI and turns the menu canvas off once the slide ends. Calls made while a
    /// slide is running return at once.
    /// </summary>
    public void OpenMenu(bool _open)
    {
        if (isOpeningMenu)
        {
            return;
        }
        isOpeningMenu = true;

        RectTransform _topBarRect = menuBars[0].GetComponent<RectTransform>();
        RectTransform _bottomBarRect = menuBars[1].GetComponent<RectTransform>();

        //バッジ非表示
        SingletonMonoBehaviour<GameManager>.Instance.menuButtonBudge.SetActive(false);

        if (_open)
        {
            if (canvasMode == DataManager.CanvasMode.None)
            {
                canvasMode = DataManager.CanvasMode.Magic;
            }
            switch (canvasMode)
            {
                case DataManager.CanvasMode.None:
                    OpenCanvas(CanvasNumber.None);
                    break;
                case DataManager.CanvasMode.Zukan:
                    OpenCanvas(CanvasNumber.Zukan);
                    break;
                case DataManager.CanvasMode.Magic:
                    OpenCanvas(CanvasNumber.Magic);
                    break;
                case DataManager.CanvasMode.Decoration:
                    OpenCanvas(CanvasNumber.Decoration);
                    break;
                case DataManager.CanvasMode.Challenge:
                    OpenCanvas(CanvasNumber.Challenge);
                    break;
                case DataManager.CanvasMode.Setting:
                    OpenCanvas(CanvasNumber.Setting);
                    break;
                case DataManager.CanvasMode.Shop:
                    OpenCanvas(CanvasNumber.Shop);
                    break;
            }
            
            // The bars rest at ±480. From() makes the tween start at ±650 and slide in to the
            // resting place.
            _topBarRect.localPosition = new Vector3(0, 480, 0);
            _bottomBarRect.localPosition = new Vector3(0, -480, 0);
            _topBarRect.DOLocalMoveY(650, 0.4f).From().SetEase(Ease.OutQuad);
            _bottomBarRect.DOLocalMoveY(-650, 0.4f).From().SetEase(Ease.OutQuad).OnComplete(() =>
            {
                isOpeningMenu = false;
            });

            //ネイティブ広告の読み込みチェック
            if (!SingletonSerializedMonoBehaviour<AdManager>.Instance.isLoadedNativeAd)
            {
                SingletonSerializedMonoBehaviour<AdManager>.Instance._Adfuri.LoadNative();
            }

            //チュートリアルメッセージ
            SingletonMonoBehaviour<TutorialManager>.Instance.HighlightDecoration();

            SingletonMonoBehaviour<MessageManager>.Instance.CloseNarration();
        }
        else
        {
            ChangeCanvas(canvasUI);
            canvasMenu.SetActive(true);

            // Closing slides the bars out to ±650. The completion callback puts them back at ±480
            // so the next open's From() tween starts from the right place.
            _topBarRect.DOLocalMoveY(650, 0.4f).SetEase(Ease.OutQuad);
            _bottomBarRect.DOLocalMoveY(-650, 0.4f).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                canvasMenu.SetActive(false);
                _topBarRect.localPosition = new Vector3(0, 480, 0);
                _bottomBarRect.localPosition = new Vector3(0, -480, 0);
                isOpeningMenu = false;
            });

            SingletonMonoBehaviour<WeatherManager>.Instance.ChangeWeaterBasedOnTime(true, SingletonMonoBehaviour<WeatherManager>.Instance.time);

            //チュートリアルメッセージ
            SingletonMonoBehaviour<TutorialManager>.Instance.HighlightMenu();

            //ネイティブ広告
            SingletonSerializedMonoBehaviour<AdManager>.Instance.ShowNative(false);
        }

        // Invoke by name again, so MenuHaptic must keep its name; the light haptic fires 0.1 s
        // after the slide begins.
        Invoke("MenuHaptic", 0.1f);

        // The banner is hidden while the menu is open and returns on close only when no pockle is
        // left, matching UpdatePockleValue.
        if (_open)
        {
            SingletonSerializedMonoBehaviour<AdManager>.Instance.HideBanner();
        }
        else
        {
            if (SingletonSerializedMonoBehaviour<PockleManager>.Instance.pockleList.Count == 0)
            {
                SingletonSerializedMonoBehaviour<AdManager>.Instance.ShowBanner();
            }
        }
    }

    void MenuHaptic()
    {
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
    }

    /// <summary>
    /// Records the chosen tab in canvasMode, updates the tab look, stops the camera, then shows the
    /// tab's canvas and resets its scroll and state. A CanvasNumber value not listed leaves
    /// canvasMode unchanged and reopens the previous tab.
    /// </summary>
    public void OpenCanvas(int _CanvasNum)
    {
        switch (_CanvasNum)
        {
            case CanvasNumber.None:
                canvasMode = DataManager.CanvasMode.None;
                break;
            case CanvasNumber.Zukan:
                canvasMode = DataManager.CanvasMode.Zukan;
                break;
            case CanvasNumber.Magic:
                canvasMode = DataManager.CanvasMode.Magic;
                break;
            case CanvasNumber.Decoration:
                canvasMode = DataManager.CanvasMode.Decoration;
                break;
            case CanvasNumber.Challenge:
                canvasMode = DataManager.CanvasMode.Challenge;
                break;
            case CanvasNumber.Setting:
                canvasMode = DataManager.CanvasMode.Setting;
                break;
            case CanvasNumber.Shop:
                canvasMode = DataManager.CanvasMode.Shop;
                break;
        }

        ChangeMenuTab(_CanvasNum);
        
        SingletonMonoBehaviour<MoveManager>.Instance.cameraMode = DataManager.CameraMode.Stop;

        //ネイティブ広告
        if(SingletonSerializedMonoBehaviour<AdManager>.Instance.isLoadedNativeAd)
        {
            SingletonSerializedMonoBehaviour<AdManager>.Instance.ShowNative(false);
        }

        switch (canvasMode)
        {
            case DataManager.CanvasMode.None:
                break;
            case DataManager.CanvasMode.Zukan:
                ChangeCanvas(canvasZukan);
                SingletonMonoBehaviour<ZukanManager>.Instance.listScrollView.SetActive(true);
                // A vertical position of 1 puts the scroll view at its top.
                SingletonMonoBehaviour<ZukanManager>.Instance.listScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
                //LIGHTを一時的に消去
                SingletonMonoBehaviour<WeatherManager>.Instance.sunLight.SetActive(false);
                SingletonMonoBehaviour<WeatherManager>.Instance.nightLight.SetActive(false);
                // The collection view turns off both lights and sets a fixed light-blue ambient
                // colour. Closing the menu calls ChangeWeaterBasedOnTime, which is where the scene
                // lighting is set again.
                Color color;
                color = new Color();
                ColorUtility.TryParseHtmlString("#CBE5F2", out color);
                RenderSettings.ambientSkyColor = color;
                SingletonMonoBehaviour<ZukanManager>.Instance.contentBox.transform.localPosition = new Vector3(0, -10, 0);
                //水平最左へ
                SingletonMonoBehaviour<ZukanManager>.Instance.listScrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
                break;
            case DataManager.CanvasMode.Magic:
                ChangeCanvas(canvasMagic);

                //最初のぽっくるにカーソル
                SingletonMonoBehaviour<MagicManager>.Instance.shopScrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;

                //視点リセット
                SingletonMonoBehaviour<MoveManager>.Instance.cameraMode = DataManager.CameraMode.Stop;

                // Each visit to the magic tab starts with the first item selected and tab 1 shown.
                SingletonMonoBehaviour<MagicManager>.Instance.selectedItemNum = 0;
                SingletonMonoBehaviour<MagicManager>.Instance.ChangeTab(1);

                SingletonMonoBehaviour<MagicManager>.Instance.CheckMagicTicketCondition();

                // おじワープボタン 価格表記変更
                if (PlayerPrefsEx.GetBool("IS_PURCHASED_OJIWARP"))
                {
                    SingletonMonoBehaviour<MagicManager>.Instance.ojiwarpBtnPriceText.text = "つかい放題";
                }
                else
                {
                    SingletonMonoBehaviour<MagicManager>.Instance.ojiwarpBtnPriceText.text = "1";
                }
                break;

            case DataManager.CanvasMode.Decoration:
                //公園グッズ数取得
                SingletonSerializedMonoBehaviour<DecorationManager>.Instance.UpdatePlacedValueText();
                // The placed-goods count is refreshed before the canvas is shown, so it never
                // appears stale.
                ChangeCanvas(canvasDecoration);

                SingletonSerializedMonoBehaviour<DecorationManager>.Instance.tabBox.SetActive(true);
                SingletonSerializedMonoBehaviour<DecorationManager>.Instance.OpenListView();
                //ネイティブ広告の描画
                if (SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum >= 100)
                {
                    // The ad frame is shown only after the tutorial and only when a native ad has
                    // loaded.
                    SingletonSerializedMonoBehaviour<DecorationManager>.Instance.adFrame.SetActive(SingletonSerializedMonoBehaviour<AdManager>.Instance.isLoadedNativeAd);
                }
                else
                {
                    SingletonSerializedMonoBehaviour<DecorationManager>.Instance.adFrame.SetActive(false);
                }
                SingletonSerializedMonoBehaviour<DecorationManager>.Instance.CheckVideoDecoLock();

                //チュートリアル進展
                SingletonMonoBehaviour<TutorialManager>.Instance.ExplainDecoration();
                break;
            case DataManager.CanvasMode.Challenge:
                // Adds the walked distance, then saves moveDist into its slot of the challenge
                // array before the list is redrawn from that array.
                SingletonMonoBehaviour<ChallengeManager>.Instance.AddMoveDistance();
                PlayerPrefsEx.ExchangeIntArray(DataManager.ARRAY_CHALLENGE_VALUE, ChallengeNumber.MoveDistance, (int)SingletonMonoBehaviour<ChallengeManager>.Instance.moveDist);//i番目をvalueへ
                ChangeCanvas(canvasChallenge);

                SingletonMonoBehaviour<ChallengeManager>.Instance.challengeScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
                SingletonMonoBehaviour<ChallengeManager>.Instance.UpdateChallengeList();
                SingletonMonoBehaviour<ChallengeManager>.Instance.UpdateRestTimeText();
                break;
            case DataManager.CanvasMode.Setting:
                ChangeCanvas(canvasSetting);
                break;
            case DataManager.CanvasMode.Shop:
                ChangeCanvas(canvasShop);
                // The shop list opens scrolled to the top.
                shopScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
                break;
        }
    }

    public void OpenPopUpNotificationSetting()
    {
        // The toggle is set from the saved preference before the pop-up opens, so it shows the
        // current setting.
        notificationSettingToggle.isOn = PlayerPrefsEx.GetBool(DataManager.SETTING_ENABLE_NOTIFICATION);
        PopUpWindow(popupNotificationSetting);
    }
    public void ChangeNotificationSetting(Toggle _toggle)
    {
        // Without OS permission, turning the toggle on opens an explanation and marks the trip to
        // the settings app. The preference key is deleted so the saved setting is not on. Turning
        // it off without permission saves nothing.
        if (!UniLocalNotification.IsLocalNotificationPermitted())
        {
            //OFF→ON
            if (_toggle.isOn)
            {
                //通知を許可していないので設定アプリへ移動
                SingletonMonoBehaviour<GameManager>.Instance.PopUpText("設定アプリに移動します", "設定アプリで\n通知を許可してください");
                //通知のオンフラグはリセット
                PlayerPrefs.DeleteKey(DataManager.SETTING_ENABLE_NOTIFICATION);
                // CloseAllPopUp reads this when the explanation is closed and opens the app
                // settings.
                isMoveToSettingApp = true;
            }
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_btnOff);
            // With permission, the toggle state is saved exactly as it is.
            PlayerPrefsEx.SetBool(DataManager.SETTING_ENABLE_NOTIFICATION, _toggle.isOn);
            Debug.Log("SETTING_ENABLE_NOTIFICATIONは" + _toggle.isOn);
        }
    }

    public void OpenPopUpPerformanceSetting()
    {
        var isFPS = PlayerPrefsEx.GetBool(DataManager.SETTING_FPS);
        var isResolution = PlayerPrefsEx.GetBool(DataManager.SETTING_RESOLUTION);
        // A knob at x = 50 means on and x = -50 means off; ChangeFPS and ChangeResolution animate
        // the knobs between the same two positions.
        fpsToggle.transform.localPosition = new Vector3(isFPS ? 50 : -50, 0, 0);
        resolutionToggle.transform.localPosition = new Vector3(isResolution ? 50 : -50, 0, 0);
        PopUpWindow(popupPerformanceSetting);
    }
    
    /// <summary>
    /// Flips SETTING_FPS, moves the knob, and sets the frame rate to 60 when on or 30 when off.
    /// </summary>
    public void ChangeFPS()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_btnOff);
        var isFPS = PlayerPrefsEx.GetBool(DataManager.SETTING_FPS);
        isFPS = !isFPS;
        PlayerPrefsEx.SetBool(DataManager.SETTING_FPS, isFPS);

        fpsToggle.transform.DOLocalMoveX(isFPS ? 50 : -50, 0.4f).SetEase(Ease.OutBounce);

        if (isFPS)
        {

            Application.targetFrameRate = 60;
        }
        else
        {

            Application.targetFrameRate = 30;
        }
    }

    /// <summary>
    /// Flips SETTING_RESOLUTION and sets either the full resolution captured in Start or half of
    /// each dimension. Example: 1170×2532 becomes 585×1266; integer division drops any odd half
    /// pixel.
    /// </summary>
    public void ChangeResolution()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_btnOff);
        var isResolution = PlayerPrefsEx.GetBool(DataManager.SETTING_RESOLUTION);
        isResolution = !isResolution;
        PlayerPrefsEx.SetBool(DataManager.SETTING_RESOLUTION, isResolution);

        resolutionToggle.transform.DOLocalMoveX(isResolution ? 50 : -50, 0.4f).SetEase(Ease.OutBounce);

        if (isResolution)
        {
            Screen.SetResolution((int)originalResolution.x, (int)originalResolution.y, true);
        }
        else
        {
            Screen.SetResolution((int)originalResolution.x / 2, (int)originalResolution.y / 2, true);
        }
        SingletonMonoBehaviour<MoveManager>.Instance.ChangeSpeedModifier();
    }

    /// <summary>
    /// Offers lower resolution only while high resolution is on. Old listeners are removed before
    /// new ones are added because the same two choice buttons are reused by other prompts.
    /// </summary>
    public void OepnPopUpChangeResolution()
    {
        if (PlayerPrefsEx.GetBool(DataManager.SETTING_RESOLUTION))
        {
            choiceTitleText.text = "解像度の設定";
            choiceMessageText.text = "お使いの端末では\n快適にプレイするのが\nむずかしいかもしれません\n解像度を下げて快適に遊びますか？\n<size=30>(この設定は後からでも変更できます)</size>";
            choiceYesButton.onClick.RemoveAllListeners();
            choiceNoButton.onClick.RemoveAllListeners();
            choiceYesButton.onClick.AddListener(ChangeResolutionYes);
            choiceNoButton.onClick.AddListener(ChangeResolutionNo);

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_error);
            PopUpWindow(popupChoice);

            // The close button is hidden so the prompt can only be closed with yes or no, and back
            // is also ignored for the choice pop-up.
            GameManager.Instance.popupCloseButton.SetActive(false);
        }
    }
    /// <summary>
    /// Same flip as ChangeResolution, which from this prompt always means high to low. It then
    /// closes the pop-up and restarts the tutorial's repeat-tap coroutine, as the no path also
    /// does.
    /// </summary>
    public void ChangeResolutionYes()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_btnOff);
        var isResolution = PlayerPrefsEx.GetBool(DataManager.SETTING_RESOLUTION);
        isResolution = !isResolution;
        PlayerPrefsEx.SetBool(DataManager.SETTING_RESOLUTION, isResolution);

        if (isResolution)
        {
            Screen.SetResolution((int)originalResolution.x, (int)originalResolution.y, true);
        }
        else
        {
            Screen.SetResolution((int)originalResolution.x / 2, (int)originalResolution.y / 2, true);
        }
        SingletonMonoBehaviour<MoveManager>.Instance.ChangeSpeedModifier();

        CloseAllPopUp();
        SingletonMonoBehaviour<TutorialManager>.Instance.repeatTapCoroutine = StartCoroutine(SingletonMonoBehaviour<TutorialManager>.Instance.RepeatTap());
    }
    public void ChangeResolutionNo()
    {
        CloseAllPopUp();
        SingletonMonoBehaviour<TutorialManager>.Instance.repeatTapCoroutine = StartCoroutine(SingletonMonoBehaviour<TutorialManager>.Instance.RepeatTap());
    }


    /// <summary>
    /// The first visit asks for a parent's permission; yes saves IS_ALLOWED_OPEN_SHOP, so later
    /// visits open the shop directly.
    /// </summary>
    public void OpenShop()
    {
        if (PlayerPrefsEx.GetBool("IS_ALLOWED_OPEN_SHOP"))
        {
            OpenCanvas(CanvasNumber.Shop);
        }
        else
        {
            choiceTitleText.text = "おこさまへのかくにん";
            choiceMessageText.text = "このさきにすすむと\nじっさいのおかねがかかります\nおとうさん、おかあさんにも\nがめんをみせて\nおゆるしはもらえましたか？";
            choiceYesButton.onClick.RemoveAllListeners();
            choiceNoButton.onClick.RemoveAllListeners();
            choiceYesButton.onClick.AddListener(AllowOpenShop);
            choiceNoButton.onClick.AddListener(CloseAllPopUp);

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SingletonMonoBehaviour<SoundManager>.Instance.SE_error);
            PopUpWindow(popupChoice);
        }
    }

    public void AllowOpenShop()
    {
        // The permission is stored before the shop opens and is never asked again.
        PlayerPrefsEx.SetBool("IS_ALLOWED_OPEN_SHOP", true);
        CloseAllPopUp();
        OpenCanvas(CanvasNumber.Shop);
    }

    /// <summary>
    /// Sets the title for the tab, greys the selected tab and blends the bar colour. The tab number
    /// is used both as an index into menuTabs and into menuBarColor.
    /// </summary>
    public void ChangeMenuTab(int _tabNumber)
    {
        switch (_tabNumber)
        {
            case CanvasNumber.Zukan:
                menuTitleText.text = "おじぽっくる図鑑";
                break;

            case CanvasNumber.Magic:
                menuTitleText.text = "魔法をつかう";
                break;

            case CanvasNumber.Decoration:
                menuTitleText.text = "こうえんグッズ";
                break;

            case CanvasNumber.Challenge:
                menuTitleText.text = "デイリーチャレンジ";
                break;
            case CanvasNumber.Setting:
                menuTitleText.text = "せってい";
                break;
            case CanvasNumber.Shop:
                menuTitleText.text = "ショップ";
                break;
        }

        //タブの見た目を変更
        for (int i = 0; i < menuTabs.Length; i++)
        {
            if(menuTabs[i] != null)
            {
                Color color = Color.white;
                ColorUtility.TryParseHtmlString("#969696", out color);
                // The tab whose index equals the tab number turns grey (#969696) and all others
                // stay white.
                menuTabs[i].color = i == _tabNumber ? color : Color.white;
            }
        }

        //メニューバーの色を変更
        for (int i = 0; i < menuBars.Length; i++)
        {
            Image nenuBarImage = menuBars[i].GetComponent<Image>();
            // Both bars blend to the tab's colour over 0.2 s instead of changing at once.
            DOTween.To(() => nenuBarImage.color, (color) => nenuBarImage.color = color, menuBarColor[_tabNumber], 0.2f);
        }
    }

    /// <summary>
    /// Opening stops the camera and the music and plays the title animation. Closing restarts the
    /// music, reports the level to the tutorial, resets the weather, and from level 4 starts the
    /// gold-heart and ticket reward.
    /// </summary>
    public void OpenLevelUpCanvas(bool _open)
    {
        // The level-up sound is played when opening and stopped when closing through the same
        // call.
        SingletonMonoBehaviour<SoundManager>.Instance.PlayStoppableSE(SingletonMonoBehaviour<SoundManager>.Instance.SE_levelUp, _open);
        SingletonMonoBehaviour<MessageManager>.Instance.CloseNarration();
        ChangeCanvas(_open ? canvasLevelUp : canvasUI);
        //LevelUpUIの時は操作不能
        if (_open)
        {
            SingletonMonoBehaviour<MoveManager>.Instance.cameraMode = DataManager.CameraMode.Stop;
            SingletonMonoBehaviour<SoundManager>.Instance.audioBGM.Stop();
            AnimationLevelUpText();
        }
        else
        {
            //LevelUpUIを閉じたらBGM再生開始
            SingletonMonoBehaviour<SoundManager>.Instance.audioBGM.Play();
            // Both tutorial checks run each time the canvas closes.
            SingletonMonoBehaviour<TutorialManager>.Instance.CompleteLevel3();
            SingletonMonoBehaviour<TutorialManager>.Instance.CompleteLevel2();
            //天気を再設定
            SingletonMonoBehaviour<WeatherManager>.Instance.ChangeWeaterBasedOnTime(true, SingletonMonoBehaviour<WeatherManager>.Instance.time);

            // The reward is 10 gold hearts and 1 ticket.
            if (level >= 4)
            {
                //ご褒美演出
                SingletonMonoBehaviour<TouchManager>.Instance.CreateGoldHeart(10);
                SingletonMonoBehaviour<TouchManager>.Instance.CreateTicket(1);
            }
        }
    }

    /// <summary>
    /// Each letter of the title scales up from zero, starting 0.2 s after the one before it. The
    /// close button stays hidden until the completion callbacks reach the count this code checks.
    /// </summary>
    void AnimationLevelUpText()
    {
        levelCloseBtn.SetActive(false);
        var clearNum = 0;
        for (int i = 0; i < levelUpTitleTextBox.transform.childCount; i++)
        {
            levelUpTitleTextBox.transform.GetChild(i).transform.localScale = Vector3.zero;
            levelUpTitleTextBox.transform.GetChild(i).GetComponent<TextMeshProUGUI>().DOScale(1, 0.4f).SetDelay(i * 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                clearNum += 1;
                if (clearNum == (levelUpTitleTextBox.transform.childCount - 1))
                {
                    levelCloseBtn.SetActive(true);
                    SingletonMonoBehaviour<SystemManager>.Instance.PopBoundAnimationMin(levelCloseBtn, 0.8f);
                }
            });
        }
    }

    //ObjectのPositionからMapのPositionを返すメソッド
    public Vector2 GetMapPos(Vector3 _objPos)
    {
        //-220～220の座標をマップの範囲に変換
        float _mapPosX = MathX.ConvertRate(_objPos.x, -220, 220, -535, 535);
        // World z becomes map y. World ±220 is paired with ±535 for x and ±520 for y in the
        // MathX.ConvertRate call, and both results are negated before returning.
        float _mapPosY = MathX.ConvertRate(_objPos.z, -220, 220, -520, 520);

        //垂直反転
        return new Vector2(-_mapPosX, -_mapPosY);
    }

    /// <summary>
    /// Empty or null text closes the message pop-up instead of opening it. Otherwise the message
    /// opens with the close button hidden, so it needs its own close control or the back key.
    /// </summary>
    public void PopUpText(string _title, string _text)
    {
        if (string.IsNullOrEmpty(_text))
        {
            PopDownWindow(popupMessage);
        }
        else
        {
            popUpMessageTitle.text = _title;
            popUpMessageText.text = _text;
            PopUpWindow(popupMessage);
            //閉じるボタンを埋める
            GameManager.Instance.popupCloseButton.SetActive(false);
        }
    }

    /// <summary>
    /// Only one pop-up is open at a time: all others are switched off first. The close button is
    /// turned back on, and the canvas fades in only if it was fully hidden, so swapping pop-ups
    /// does not flash.
    /// </summary>
    public void PopUpWindow(GameObject _window)
    {
        //他のポップアップを閉じる
        foreach (Transform child in canvasPopUp.transform)
        {
            if (child.gameObject.activeSelf)
            {
                child.gameObject.SetActive(false);
            }
        }
        //閉じるボタンを表示
        popupCloseButton.SetActive(true);
        SingletonMonoBehaviour<SystemManager>.Instance.PopBoundAnimationMax(popupCloseButton, 1.3f, 0.2f);

        _window.SetActive(true);
        CanvasGroup _canvas = canvasPopUp.GetComponent<CanvasGroup>();
        canvasPopUp.SetActive(true);
        // An alpha still at 1 means another pop-up was just showing, so no fade is needed.
        if (_canvas.alpha == 0)
        {
            DOTween.To(() => _canvas.alpha, (alpha) => _canvas.alpha = alpha, 1f, 0.2f);
        }

        var _windowRect = _window.GetComponent<RectTransform>();
        // Position and scale are reset first because an earlier PopDownWindow may have left its
        // tween values in place.
        _windowRect.anchoredPosition = Vector3.zero;
        _window.transform.localScale = Vector3.one;

        // From() makes the window start 200 units lower at 0.8 scale and bounce up into place.
        Sequence seq = DOTween.Sequence();
        seq.Append(_windowRect.DOAnchorPosY(-200, 0.4f).From().SetEase(Ease.OutBack));
        seq.Join(_windowRect.DOScale(0.8f, 0.4f).From().SetEase(Ease.OutBack).SetDelay(0f));
    }

    /// <summary>
    /// Fades the pop-up canvas out over 0.2 s, then turns off both the canvas and the window. The
    /// window's slide-down and shrink are undone when each tween ends, so the next PopUpWindow
    /// starts clean.
    /// </summary>
    public void PopDownWindow(GameObject _window)
    {
        // Closing the decoration shop while the second list view is open brings the native ad
        // back, but only after the tutorial.
        if (_window == popupDecorationShop && SingletonSerializedMonoBehaviour<DecorationManager>.Instance.listScrollViews[1].activeSelf)
        {
            if(SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum >= 100)
            {
                SingletonSerializedMonoBehaviour<AdManager>.Instance.ShowNative(true);
            }
        }
        if (_window == popUpAddVideoPockle)
        {
            addVideoPockleButton.SetActive(false);
        }
        GameManager.Instance.popupCloseButton.SetActive(false);
        CanvasGroup _canvas = canvasPopUp.GetComponent<CanvasGroup>();
        // Alpha is set to 1 before fading so the fade always starts from fully visible.
        _canvas.alpha = 1;
        canvasPopUp.SetActive(true);
        DOTween.To(() => _canvas.alpha, (alpha) => _canvas.alpha = alpha, 0f, 0.2f).OnComplete(() =>
        {
            canvasPopUp.SetActive(false);
            _canvas.alpha = 0;
            _window.SetActive(false);
        });

        var _windowRect = _window.GetComponent<RectTransform>();
        Sequence seq = DOTween.Sequence(); //ポップダウンアニメーション
        // The slide and scale run together; their completion callbacks put the window back at the
        // centre and full size.
        seq.Append(_windowRect.DOAnchorPosY(-200, 0.2f).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            _windowRect.anchoredPosition = Vector3.zero;
        }));
        seq.Join(_windowRect.DOScale(0.8f, 0.2f).SetEase(Ease.OutBack).SetDelay(0f).OnComplete(() =>
        {
            _window.transform.localScale = Vector3.one;
        }));
    }

    /// <summary>
    /// Closing the release-condition pop-up goes back to the pockle detail pop-up and stops there.
    /// Otherwise it opens the settings app if a trip there is pending and closes every open pop-up
    /// except the close button.
    /// </summary>
    public void CloseAllPopUp()
    {
        //図鑑の詳細画面消去
        if (popupDetailPockle.activeSelf)
        {
            SingletonMonoBehaviour<ZukanManager>.Instance.detailPockleNum = 0;
            SingletonMonoBehaviour<ZukanManager>.Instance.listScrollView.SetActive(true);
            SingletonMonoBehaviour<ZukanManager>.Instance.detailPockle.SetActive(false);
        }

        //解放条件ウインドウがまさにアクティブな場合は戻す
        if (popupReleasePockleCondition.activeSelf)
        {
            // The early return keeps the detail pop-up open.
            GameManager.Instance.popupReleasePockleCondition.SetActive(false);
            GameManager.Instance.PopUpWindow(GameManager.Instance.popupDetailPockle);
            return;
        }

        // The flag is cleared before the settings app opens, so the app is opened only once.
        if (isMoveToSettingApp)
        {
            isMoveToSettingApp = false;
            UniLocalNotification.OpenAppSetting();
        }

        // Each open child closes through PopDownWindow, so the special cases there also apply.
        foreach (Transform child in canvasPopUp.transform)
        {
            if (child.gameObject.activeSelf && child.gameObject != popupCloseButton)
            {
                PopDownWindow(child.gameObject);
            }
        }
    }

    /// <summary>
    /// The ad-pockle pop-up is shown without a close button.
    /// </summary>
    public void ShowAddVideoPocklePopUp()
    {
        GameManager.Instance.PopUpWindow(GameManager.Instance.popUpAddVideoPockle);
        //閉じるボタンを埋める
        GameManager.Instance.popupCloseButton.SetActive(false);
    }

    /// <summary>
    /// Shows a hint when at least one unbought decoration can be paid for now: price type 1 is paid
    /// in hearts and type 2 in gold hearts. The search stops at the first match. int.Parse throws
    /// if a price or type entry is not a number.
    /// </summary>
    public void CheckCanExchangeDecoration()
    {
        bool isCanExchange = false;
        // Index 0 of the decoration data is skipped.
        for (int i = 1; i < SingletonMonoBehaviour<MessageManager>.Instance.decorationData.nameEn.Length; i++)
        {
            string valuesKey = SingletonMonoBehaviour<MessageManager>.Instance.decorationData.nameEn[i].ToLower();
            //アイテムが未購入だったら
            if (!SingletonSerializedMonoBehaviour<DecorationManager>.Instance.dictPurchasedValue.ContainsKey(valuesKey))
            {
                // Purchases are looked up by the English name in lower case, so the name table and
                // the purchase dictionary must use the same spelling.
                var paymentType = int.Parse(SingletonMonoBehaviour<MessageManager>.Instance.decorationData.paymentType[i]);
                if (paymentType == 1)
                {
                    if (heart >= int.Parse(SingletonMonoBehaviour<MessageManager>.Instance.decorationData.price[i]))
                    {
                        isCanExchange = true;
                        break;
                    }
                }
                if (paymentType == 2)
                {
                    if (goldHeart >= int.Parse(SingletonMonoBehaviour<MessageManager>.Instance.decorationData.price[i]))
                    {
                        isCanExchange = true;
                        break;
                    }
                }
            }
        }

        if (isCanExchange)
        {
            SingletonMonoBehaviour<MessageManager>.Instance.DispleyNarration("新しいグッズを入手しよう");
        }
    }

    public void CreateFood()
    {
        //4以上から
        if (level < 4)
        {
            // Food appears only from level 4.
            return;
        }
        //満タン時刻を過ぎていたら最大数まで復活
        long fullTime = PlayerPrefsEx.GetLong(DataManager.TIME_FULL_FOOD);
        // Once the saved full time has passed, the saved food count goes back to 3.
        if (currentTime > fullTime)
        {
            Debug.Log("10分以上経過したのでコイン最大数まで復活");
            PlayerPrefs.SetInt(DataManager.REST_FOOD_VALUE, 3);
        }

        // Only the gap between the saved count and the food already under foodBox is spawned, and
        // never more than 3. Example: 3 saved and 1 on the ground spawns 2.
        var restValue = PlayerPrefs.GetInt(DataManager.REST_FOOD_VALUE) - foodBox.transform.childCount;//もとの数からいま出ている数を減らす
        restValue = Mathf.Clamp(restValue, 0, 3);//最大は3つまで
        Debug.Log(restValue + "個のたべものを生成");

        for (int i = 0; i < restValue; i++)
        {
            int count = 0;
            Vector3 pos = Vector3.zero;
            do
            {
                // Picks a random direction and a distance from 12 to 200 around the origin, then
                // casts 30 units down from a height of 20.
                float _angle = UnityEngine.Random.Range(0, 360f) * Mathf.Deg2Rad;
                Vector3 _v = new Vector3(Mathf.Cos(_angle), 0, Mathf.Sin(_angle));
                float _dist = UnityEngine.Random.Range(12f, 200f);//ベース位置(ぽっくるなどが初期位置)から半径12~200の場所を探す
                Vector3 rayPos = _v.normalized * _dist;
                rayPos.y = 20f;

                //半径200mの円内で床に当たる場所に当たり判定
                RaycastHit _rayHit;
                // A hit counts only on the ground layer and only where CheckGroundTag says the
                // area is unlocked; otherwise pos stays zero and the loop tries again.
                if (Physics.Raycast(rayPos, Vector3.down, out _rayHit, 30f, SingletonMonoBehaviour<TouchManager>.Instance.groundLayer))
                {
                    //てっぺんがClockTowerに反応するので避けるようにする
                    if (SingletonMonoBehaviour<GameManager>.Instance.CheckGroundTag(_rayHit.collider.gameObject))
                    {
                        pos = _rayHit.point;
                    }
                }
                //100回当たらなかったら中断
                count++;
                // The search gives up after more than 100 attempts.
                if (count > 100)
                {
                    UnityEngine.Debug.LogError("ループ回数をオーバー");
                    break;
                }
            }
            while (pos == Vector3.zero);
            Quaternion angle = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0, 360f), 0));//とりあえず360度ランダムにしとく

            var foodLv = 0;

            // Higher levels allow higher food tiers. Level 6 or less gives tier 0, and 7 to 10
            // gives tier 0 or 1. Each later band of four levels adds one more tier, up to tiers 0
            // to 4 from level 19. Random.Range with integers excludes its upper bound.
            if (level <= 6)
            {
                foodLv = 0;
            }
            else if (level <= 10)
            {
                foodLv = UnityEngine.Random.Range(0, 2);
            }
            else if (level <= 14)
            {
                foodLv = UnityEngine.Random.Range(0, 3);
            }
            else if (level <= 18)
            {
                foodLv = UnityEngine.Random.Range(0, 4);
            }
            else
            {
                foodLv = UnityEngine.Random.Range(0, 5);
            }

            var _food = Instantiate(foodPrefab[foodLv], foodBox.transform);
            _food.transform.SetPositionAndRotation(pos, angle);
        }
    }

    //次の出現までの時間を更新
    public void UpdateNextTime()
    {
        // The meter, timer text and spawning all stay frozen while tutorialNum is 3 or less.
        if (SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum <= 3)
        {
            return;
        }

        restTime = GetRestTime();
        var _comingPockleValue = GetMaxPockleValue(level);
        if (restTime >= 0)
        {
            meterCircle.gameObject.SetActive(true);
            meterCircleFull.gameObject.SetActive(false);
            // The meter shows how much of the level's full spawn span is left. Example: at level 4
            // the maximum is 3, so the span is 180 s, and 90 s left gives a fill of 0.5.
            meterCircle.fillAmount = (float)restTime / (_comingPockleValue * time_interval);
            // The countdown shows from 1 s to 60 s instead of 0 to 59. Example: 90 s left shows
            // 01:31. The time appears only when no pockle is left.
            restTime += 1;//1加算して0秒～59秒ではなく、1秒から60秒にする
            System.TimeSpan ts = new System.TimeSpan(0, 0, (int)restTime);
            if(SingletonSerializedMonoBehaviour<PockleManager>.Instance.pockleList.Count == 0)
            {
                nextTimeText.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
            }
            else
            {
                nextTimeText.text = string.Empty;
            }
        }
        else
        {
            // A negative time means the batch is due, so the full meter shows instead.
            meterCircle.gameObject.SetActive(false);
            meterCircleFull.gameObject.SetActive(true);
            meterCircle.fillAmount = 0;
            nextTimeText.text = string.Empty;
        }

        //ポックルがいなくて出現時刻を過ぎた時
        if (PlayerPrefs.GetInt(DataManager.REST_POCKLE_VALUE) <= 0 && restTime < 0)
        {
            // With no pockle left and the time passed, a full batch for the current level is saved
            // and spawned, but only after the initial load.
            if (isInitialLoaded)
            {
                PlayerPrefs.SetInt(DataManager.REST_POCKLE_VALUE, _comingPockleValue);
                for (int i = 1; i <= _comingPockleValue; i++)
                {
                    SingletonSerializedMonoBehaviour<PockleManager>.Instance.LoadPockle();
                }
            }
        }
        //何度も書くと異常な数が生成されてしまうので
        else if (restTime < -1800)
        {
            // More than 30 minutes past the full time while some pockles remain tops up to the
            // maximum. Example: a maximum of 4 with 1 left spawns 3 and saves 4.
            var currentPockleValue = PlayerPrefs.GetInt(DataManager.REST_POCKLE_VALUE);
            var comingPockleValue = _comingPockleValue - currentPockleValue;
            if (comingPockleValue > 0)
            {
                PlayerPrefs.SetInt(DataManager.REST_POCKLE_VALUE, _comingPockleValue);
                for (int i = 1; i <= _comingPockleValue - currentPockleValue; i++)
                {
                    SingletonSerializedMonoBehaviour<PockleManager>.Instance.LoadPockle();
                }
            }
            //time_fullからまた繰り返し始める
            SingletonMonoBehaviour<GameManager>.Instance.currentTime = System.DateTime.UtcNow.Ticks / 10000000;
            // Resetting the full time to now makes GetRestTime return about 0 on the next tick, so
            // this top-up does not repeat every second.
            PlayerPrefsEx.SetLong(DataManager.TIME_FULL_POCKLE, SingletonMonoBehaviour<GameManager>.Instance.currentTime);
            SingletonMonoBehaviour<DataManager>.Instance.timeFullPockle = SingletonMonoBehaviour<GameManager>.Instance.currentTime;
        }
    }

    /// <summary>
    /// Scales the radar icon from the distance between the camera parent and the nearest pockle.
    /// MathX.ConvertRate receives 100 and 10 for distance and 0.1 and 1.2 for scale.
    /// </summary>
    public void UpdateRadar()
    {
        //ポックルのリストが0でなければ
        if (nearPockle != null)
        {
            float distance = Vector3.Distance(SingletonMonoBehaviour<MoveManager>.Instance.CamParentTrans.position, nearPockle.transform.position);
            radarScale.x = MathX.ConvertRate(distance, 100, 10, 0.1f, 1.2f);
            radarScale.y = MathX.ConvertRate(distance, 100, 10, 0.1f, 1.2f);
        }
        radarPockleRect.localScale = radarScale;
    }

    public void UpdateTimerText()
    {
        // Each effect label shows while its end time is at or after the current second and hides
        // once it has passed.
        var isBigPockleEffect = SingletonMonoBehaviour<DataManager>.Instance.timeEndBigPockle >= currentTime;
        bigPockleEffectText.gameObject.SetActive(isBigPockleEffect);
        if (isBigPockleEffect)
        {
            var restTimeEffectBigPockle = SingletonMonoBehaviour<DataManager>.Instance.timeEndBigPockle - currentTime;
            // One second is added so the label reads 00:01 in the last second instead of 00:00.
            System.TimeSpan ts1 = new System.TimeSpan(0, 0, (int)restTimeEffectBigPockle + 1);
            bigPockleEffectText.text = "ぽっくる巨大化 " + string.Format("{0:D2}:{1:D2}", ts1.Minutes, ts1.Seconds);
        }

        var isDoubleCoinEffect = SingletonMonoBehaviour<DataManager>.Instance.timeEndDoubleCoin >= currentTime;
        doubleCoinEffectText.gameObject.SetActive(isDoubleCoinEffect);
        if (isDoubleCoinEffect)
        {
            var restTimeEffectDoubleCoin = SingletonMonoBehaviour<DataManager>.Instance.timeEndDoubleCoin - currentTime;
            System.TimeSpan ts2 = new System.TimeSpan(0, 0, (int)restTimeEffectDoubleCoin + 1);
            doubleCoinEffectText.text = "コイン２倍 " + string.Format("{0:D2}:{1:D2}", ts2.Minutes, ts2.Seconds);
        }

        //ポップアップウィンドウが開いている時の表示も更新
        SingletonMonoBehaviour<ZukanManager>.Instance.CheckReleaseCondition();
        // These refreshes run every second so any pop-up left open keeps its conditions and
        // remaining times current.
        SingletonMonoBehaviour<MagicManager>.Instance.CheckMagicTicketCondition();
        SingletonSerializedMonoBehaviour<DecorationManager>.Instance.CheckVideoDecoLock();
        SingletonMonoBehaviour<ChallengeManager>.Instance.UpdateRestTimeText();

        //ご褒美演出
        long spendTime = SingletonMonoBehaviour<GameManager>.Instance.currentTime - PlayerPrefsEx.GetLong(DataManager.TIME_LAST_GET_WAIT_BONUS);
        // The bonus amount comes from the seconds since the last waiting bonus was collected.
        SingletonMonoBehaviour<TouchManager>.Instance.godHeartValue = SingletonMonoBehaviour<TouchManager>.Instance.ValueConvertWaitingTime(spendTime);

        // When a bonus is waiting and the god character is out, it is brought back to the park.
        if (SingletonMonoBehaviour<TouchManager>.Instance.godHeartValue > 0 && SingletonSerializedMonoBehaviour<PockleManager>.Instance.god.GetComponent<GodScript>().godMode == DataManager.GodMode.Out)
        {
            SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodMode(DataManager.GodMode.Park);
        }
    }

    /// <summary>
    /// Reads the clock itself instead of using the currentTime field, so the result is correct even
    /// before the first tick. The result is the full time minus now, capped at 60 s times the
    /// level's maximum pockle count and possibly negative.
    /// </summary>
    public long GetRestTime()
    {
        long currentTime = System.DateTime.UtcNow.Ticks / 10000000;//予測線の移動のために秒単位に直している
        long fullTime = SingletonMonoBehaviour<DataManager>.Instance.timeFullPockle;
        long restTime = fullTime - currentTime;
        // Example: at level 8 the maximum is 4, so the cap is 240. A full time 500 s away returns
        // 240, and one 30 s ago returns -30.
        restTime = (long)Mathf.Clamp(restTime, float.NegativeInfinity, time_interval * GetMaxPockleValue(level));//計算値はマイナスになることもある

        // Tutorial step 5 always sees 99 seconds left.
        if (SingletonMonoBehaviour<TutorialManager>.Instance.tutorialNum == 5)
        {
            restTime = 99;
        }

        return restTime;
    }


    /// <summary>
    /// Casts 60 units down from a random point at height 50 inside ±150 on x and z until the ground
    /// layer is hit. Unlike CreateFood, it does not check whether the area is unlocked.
    /// </summary>
    public Vector3 GetRandomGroundPos()
    {
        int _count = 0;
        Vector3 pos = Vector3.zero;
        RaycastHit hit;
        do
        {
            pos = new Vector3(UnityEngine.Random.Range(-150.0f, 150.0f), 50, UnityEngine.Random.Range(-150.0f, 150.0f));
            Physics.Raycast(pos, Vector3.down, out hit, 60f, layerMask: SingletonMonoBehaviour<TouchManager>.Instance.groundLayer);

            _count++;
            // After more than ten tries it returns Vector3.zero, which callers get as an ordinary
            // position.
            if (_count > 10)
            {
                UnityEngine.Debug.LogError("ループ回数をオーバーしたためVectorZeroに生成");
                return Vector3.zero;
            }
        }
        while (hit.collider == null);
        return hit.point;
    }

    /// <summary>
    /// Area0 is always usable. AreaN is usable only while closeObjs[N] is inactive, which
    /// ChangeActiveKeepOut ensures when N is below the ground rank. Any other tag returns false.
    /// </summary>
    public bool CheckGroundTag(GameObject _obj)
    {
        bool _isCanMove = false;
        switch (_obj.tag)
        {
            case TagName.Area0:
                _isCanMove = true;
                break;
            case TagName.Area1:
                if (!closeObjs[1].activeSelf)
                {
                    _isCanMove = true;
                }
                break;
            case TagName.Area2:
                if (!closeObjs[2].activeSelf)
                {
                    _isCanMove = true;
                }
                break;
            case TagName.Area3:
                if (!closeObjs[3].activeSelf)
                {
                    _isCanMove = true;
                }
                break;
            case TagName.Area4:
                if (!closeObjs[4].activeSelf)
                {
                    _isCanMove = true;
                }
                break;
            case TagName.Area5:
                if (!closeObjs[5].activeSelf)
                {
                    _isCanMove = true;
                }
                break;
        }
        return _isCanMove;
    }

    /// <summary>
    /// Maps level to the number of unlocked areas: levels 1 and 2 give 1, then each later pair of
    /// levels adds one, up to 6 from level 11. Level 0 or below also gives 1.
    /// </summary>
    public int GetGroundRank(int _level)
    {
        if (_level >= 11)
        {
            return 6;
        }
        else if (_level >= 9)
        {
            return 5;
        }
        else if (_level >= 7)
        {
            return 4;
        }
        else if (_level >= 5)
        {
            return 3;
        }
        else if (_level >= 3)
        {
            return 2;
        }
        return 1;
    }

    /// <summary>
    /// Maximum pockles per batch: 1 below level 2, 2 for levels 2 and 3, 3 for levels 4 to 7, 4 for
    /// levels 8 to 13, and 5 from level 14.
    /// </summary>
    public int GetMaxPockleValue(int _level)
    {
        if(_level >= 14)
        {
            return 5;
        }
        else if(_level >= 8)
        {
            return 4;
        }
        else if (_level >= 4)
        {
            return 3;
        }
        else if (_level >= 2)
        {
            return 2;
        }
        return 1;
    }
}
