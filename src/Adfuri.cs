/*
 * Wraps the Adfuri SDK utilities for one rewarded video and one native video ad. AdfuriInit turns
 * each part on only when its weight in AdManager's downloaded config is positive: it activates the
 * prefab, assigns the SDK callbacks and, for the native ad, initializes it and loads one second
 * later. The native load callbacks set AdManager.isLoadedNativeAd, which gates placement through
 * MoveNativePos and SetNative. Closing a rewarded video resumes the BGM and calls
 * AdManager.GetReward. Every native call is skipped while nativeAdViewUtility is null, that is,
 * until InitNative has run.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class Adfuri : MonoBehaviour
{
    public GameObject NativeRectObject;
    /// <summary>
    /// Cached in Start; SetNativeSize, MoveNativePos and SetNative read it and need Start to have
    /// run.
    /// </summary>
    RectTransform NativeRectObjectRect;
    public GameObject nativeTargetObj;
    public GameObject movieRewardPrefab;
    public GameObject movieNativePrefab;
    /// <summary>
    /// Stays null until InitRewardVideo; while it is null, ShowVideo falls back to UnityAds.
    /// </summary>
    [ReadOnly]
    public AdfurikunMovieRewardUtility rewardUtility;
    [ReadOnly]
    public AdfurikunMovieNativeAdViewUtility nativeAdViewUtility;

    /// <summary>
    /// Both prefabs start inactive and are activated only by InitRewardVideo and InitNative.
    /// </summary>
    void Start()
    {
        movieRewardPrefab.SetActive(false);
        movieNativePrefab.SetActive(false);
        //--- ネイティブの座標関係
        NativeRectObjectRect = NativeRectObject.GetComponent<RectTransform>();

        //--- アドフリネイティブ読み込んでいるかどうか
        AdManager.Instance.isLoadedNativeAd = false;
    }

    //--------------------------------------
    // アドフリ初期化
    //--------------------------------------
    public void AdfuriInit()
    {
        //--- ネイティブ広告
        if (AdManager.Instance.dictNativeAdRate.GetValueEx(AdName.adfuri, 0) > 0)
        {
            // A config with no "adfuri" entry, or none loaded yet, weighs 0 here and in the video
            // config below.
            if (!PlayerPrefsEx.GetBool("IS_PURCHASED_REMOVE_ADS")) //--- 広告削除購入していない
            {
                //アドフリ初期化
                InitNative();
                //アドフリ読み込み
                Invoke(nameof(LoadNative), 1.0f);
            }
        }

        //--- リワード広告
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            if (AdManager.Instance.dictVideoAdRate.GetValueEx(AdName.adfuri, 0) > 0)
            {
                InitRewardVideo();
            }
        }
    }

    //--------------------------------------
    // アドフリリワード動画準備
    //--------------------------------------
    public void InitRewardVideo()
    {
        //--------------------------------------------------------------------
        // プレファブをアクティブに
        //--------------------------------------------------------------------
        if (!movieRewardPrefab.activeSelf)
        {
            movieRewardPrefab.SetActive(true);
            Debug.Log("アドフリ動画プレファブをアクティブに");
        }

        //--------------------------------------------------------------------
        // リワード広告取得
        //--------------------------------------------------------------------
        if (rewardUtility == null)
        {
            Debug.Log("アドフリリワード動画準備");

            //--- プレファブからリワードUtilityを取得
            rewardUtility = movieRewardPrefab.GetComponent<AdfurikunMovieRewardUtility>();

            //--- 各イベントのリスナーを登録（サンプル参照）
            rewardUtility.onNotPrepared = onRewardNotPrepared;      // 準備未完了
            rewardUtility.onPrepareSuccess = onRewardPrepareSuccess;    //準備完了
            rewardUtility.onStartPlaying = onRewardStartPlaying;        //再生開始
            rewardUtility.onFinishPlaying = onRewardFinishPlaying;      //再生完了
            rewardUtility.onFailedPlaying = onRewardFailedPlaying;      //再生失敗
            rewardUtility.onCloseAd = onRewardCloseAd;                  // 広告を閉じた
        }
    }

    //--------------------------------------
    // アドフリネイティブ初期化
    //--------------------------------------
    public void InitNative()
    {
        //--------------------------------------------------------------------
        // プレファブをアクティブに
        //--------------------------------------------------------------------
        if (!movieNativePrefab.activeSelf)
        {
            movieNativePrefab.SetActive(true);
            Debug.Log("アドフリネイティブプレファブをアクティブに");
        }

        //--------------------------------------------------------------------
        // ネイティブ動画準備
        //--------------------------------------------------------------------
        if (nativeAdViewUtility == null)
        {
            Debug.Log("アドフリネイティブ準備");
            // プレファブからネイティブUtilityを取得
            nativeAdViewUtility = movieNativePrefab.GetComponent<AdfurikunMovieNativeAdViewUtility>();

            // 各イベントのリスナーを登録（サンプル参照）
            nativeAdViewUtility.onLoadFinish = onLoadFinish;    // 読み込み完了
            nativeAdViewUtility.onLoadError = onLoadError;      // 読み込み失敗
            nativeAdViewUtility.onPlayStart = onPlayStart;      // 再生開始
            nativeAdViewUtility.onPlayFinish = onPlayFinish;    // 再生完了
            nativeAdViewUtility.onPlayError = onPlayError;      // 再生失敗

            // ネイティブ広告を初期化。
            nativeAdViewUtility.initializeMovieNativeAdView();
        }
    }
    // アドフリ動画を表示
    public void ShowVideo()
    {
        //--- アドフリの動画があるかどうかを確認
        Debug.Log("Adfuriビデオ見る" + AdManager.Instance.adRewardType);
        // If the reward video is not prepared, UnityAds plays instead; adRewardType is already
        // stored, so the same reward is granted either way.
        if ((movieRewardPrefab != null) && rewardUtility != null && rewardUtility.isPreparedMovieReward())
        {
            rewardUtility.playMovieReward();
        }
        //--- なかったらUnityに交代
        else
        {
            AdManager.Instance._UnityAds.ShowVideo();
            Debug.Log("アドフリ不可なのでUnityAds表示");
        }
    }

    //--------------------------------------
    // ネイティブの読み込み
    //--------------------------------------
    public void LoadNative()
    {
        //--------------------------------------------------------------------
        // ネイティブの読み込み
        //--------------------------------------------------------------------
        if (nativeAdViewUtility != null
            && !PlayerPrefsEx.GetBool("IS_PURCHASED_REMOVE_ADS")
            && !AdManager.Instance.isLoadedNativeAd)
        {
            Debug.Log("ネイティブ広告の読み込み開始");
            nativeAdViewUtility.loadMovieNativeAdView();
        }
    }

    /// <summary>
    /// Scales the native rect to a height measured in canvas reference units, keeping its aspect
    /// ratio. Example: sizeDelta (200,100), with the resolution setting off, doubles the ratio to
    /// 200; with screen height 1920 and reference height 1280, adHeight is 300 and the width
    /// becomes 200×3 = 600.
    /// </summary>
    public void SetNativeSize()
    {
        //--------------------------------------------------------------------
        // ネイティブの大きさの設定
        //--------------------------------------------------------------------
        //--- 倍率
        int ratio = (int)NativeRectObjectRect.sizeDelta.y;
        if (!PlayerPrefsEx.GetBool(DataManager.SETTING_RESOLUTION))
        {
            ratio *= 2;
        }
        float adHeight = (float)Screen.height * ((float)ratio / GameManager.Instance.canvasAd.GetComponent<CanvasScaler>().referenceResolution.y);
        float baseHeight = NativeRectObjectRect.sizeDelta.y;
        float baseWidth = NativeRectObjectRect.sizeDelta.x;
        float changedWidth = baseWidth * (adHeight / baseHeight);
        NativeRectObjectRect.sizeDelta = new Vector2(changedWidth, adHeight);
    }

    public void MoveNativePos()
    {
        // Placement also needs tutorialNum of at least 100; the rect is then moved to the screen
        // point of nativeTargetObj seen by UICamera.
        if (AdManager.Instance.isLoadedNativeAd
            && TutorialManager.Instance.tutorialNum >= 100f
            && !PlayerPrefsEx.GetBool("IS_PURCHASED_REMOVE_ADS"))
        {
            NativeRectObjectRect.position = GameManager.Instance.UICamera.WorldToScreenPoint(nativeTargetObj.transform.position);
            SetNative();
        }
    }

    //--------------------------------------
    // ネイティブの設定
    //--------------------------------------
    public void SetNative()
    {
        // Converts the rect's centre position into the top-left origin that the SDK view takes.
        // Example: a rect 300×150 centred at (540,800) on a 1920-high screen gives posX 390 and
        // posY 1920-(800+75) = 1045. With the resolution setting off, width and height are halved
        // first.
        if (nativeAdViewUtility != null)
        {
            //--- UIのサイズを取得
            var width = NativeRectObjectRect.rect.width;
            var height = NativeRectObjectRect.rect.height;

            //--- 小画面の画素数の時は半分にするし
            if (!PlayerPrefsEx.GetBool(DataManager.SETTING_RESOLUTION))
            {
                width /= 2;
                height /= 2;
            }
            // Unity上の位置を実機の位置座標に変換
            var posX = NativeRectObject.transform.position.x - width / 2; //画像左上のX座標位置を修正
            var posY = Screen.height - (NativeRectObject.transform.position.y + height / 2); // Unityの上が基準点なので、下基準に変換穂す
            nativeAdViewUtility.setMovieNativeAdView(posX, posY, width, height);

            // The decoration's ad frame is shown along with the placed native view unless ads were
            // bought off.
            if (!PlayerPrefsEx.GetBool("IS_PURCHASED_REMOVE_ADS") && !DecorationManager.Instance.adFrame.activeSelf)
            {
                DecorationManager.Instance.adFrame.SetActive(true);
            }

        }
    }

    //--------------------------------------
    // ネイティブの表示
    //--------------------------------------
    public void PlayNative()
    {
        if (nativeAdViewUtility != null)
        {
            nativeAdViewUtility.playMovieNativeAdView();
            Debug.Log("ネイティブ広告再生");
        }
    }

    public void HideNative()
    {
        if (nativeAdViewUtility != null)
        {
            nativeAdViewUtility.hideMovieNativeAdView();
            Debug.Log("ネイティブ広告非表示");
        }
    }

    public void PauseNative()
    {
        if (nativeAdViewUtility != null)
        {
            nativeAdViewUtility.pauseMovieNativeAdView();
            Debug.Log("ネイティブ広告停止");
        }
    }

    //--------------------------------------
    // ネイティブの自動読み込み
    //--------------------------------------
    public void StopNativeAutoReload()
    {
        if (nativeAdViewUtility != null)
        {
            /*******************
            * ネイティブ広告を表示した場合にローテートさせるなど、
            * リロードを自動で行いたくない場合に停止する
            *******************/
            nativeAdViewUtility.stopAutoReload();
            Debug.Log("ネイティブ広告の自動読み込み停止");
        }
    }
    public void StartNativeAutoReload()
    {
        if (nativeAdViewUtility != null)
        {
            /*******************
            * 停止した場合に、再度リロードを開始したい場合に実行
            *******************/
            nativeAdViewUtility.startAutoReload();
            Debug.Log("ネイティブ広告の自動読み込み開始");
        }
    }

    //--------------------------------------
    // リワード(動画)リスナー
    //--------------------------------------

    // 装着した広告が準備未完了状態
    private void onRewardNotPrepared(string appID)
    {
        Debug.Log("アドフリ動画　準備が未完了");
    }
    // 準備完了
    private void onRewardPrepareSuccess(string appID)
    {
        Debug.Log("アドフリ動画　準備完了/appID:" + appID);
    }
    // 再生開始
    private void onRewardStartPlaying(string appID, string adnetworkKey)
    {
        // The BGM is paused when playback starts and resumed in onRewardCloseAd.
        SoundManager.Instance.PauseBGM(true);
        Debug.Log("アドフリ動画　再生開始(" + GetAdnetworkName(int.Parse(adnetworkKey)) + ")");
    }
    // 再生終了
    private void onRewardFinishPlaying(string appID, string adnetworkKey)
    {
        Debug.Log("アドフリ動画　再生完了");
    }
    // 再生状態が不正
    private void onRewardFailedPlaying(string appID, string adnetworkKey)
    {
        Debug.Log("アドフリ動画　再生失敗");
    }
    //リワード動画を閉じた
    private void onRewardCloseAd(string appID, string adnetworkKey)
    {
        SoundManager.Instance.PauseBGM(false);
        // The reward is granted from the close callback, using the type WatchVideoAd stored.
        AdManager.Instance.GetReward();
        Debug.Log("アドフリ動画　動画を閉じた");
    }

    // 広告ネットワーク名
    private string GetAdnetworkName(int _num)
    {
        string networkName = null;
        switch (_num)
        {
            case 6000:
                networkName = "AppLovin";
                break;
            case 6001:
                networkName = "UnityAds";
                break;
            case 6002:
                networkName = "AdColony";
                break;
            case 6004:
                networkName = "Maio";
                break;
            case 6005:
                networkName = "Tapjoy";
                break;
            default:
                networkName = "不明";
                break;
        }

        return networkName;
    }

    //--------------------------------------
    // ネイティブリスナー
    //--------------------------------------
    // ネイティブの読み込みが成功した際に実行される
    private void onLoadFinish(string appID)
    {
        Debug.Log(appID + ":ネイティブ広告の読み込み成功");
        // This flag lets AdManager.ShowNative and MoveNativePos proceed.
        AdManager.Instance.isLoadedNativeAd = true;
    }

    // ネイティブ広告の表示に必要な情報の取得に失敗した場合に実行される。
    private void onLoadError(string appID, string errorCode)
    {
        Debug.Log(appID + ":ネイティブ広告の読み込み失敗, エラーコード:" + errorCode);
        // Clearing the flag makes ShowNative do nothing and lets a later LoadNative call try
        // again.
        AdManager.Instance.isLoadedNativeAd = false;
    }

    // ネイティブ広告表示がユーザーに見える時に実行される
    private void onPlayStart(string appID)
    {
        Debug.Log(appID + ":ネイティブ広告の再生開始");
        DecorationManager.Instance.adFrame.SetActive(true);
    }

    // 広告データを最後まで表示しきった際に実行される
    private void onPlayFinish(string appID, bool isVideo)
    {
        Debug.Log(appID + ":ネイティブ広告の再生完了, isVideo:" + isVideo);
    }

    // ネイティブ動画の表示が失敗した際に実行される。その場合はアイコンの表示に切り替わる。
    private void onPlayError(string appID, string errorCode)
    {
        Debug.Log(appID + ":ネイティブ広告の再生失敗, エラーコード:" + errorCode);
    }



}
