using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

using GoogleMobileAds.Api;

/// <summary>
/// Wraps the Google Mobile Ads calls for banner, medium rectangle, interstitial and rewarded video,
/// and hands rewarded video over to UnityAds when loading fails.
/// </summary>
public class AdMob : MonoBehaviour
{
    //広告用たち
    #region

    BannerView bannerView;//バナー広告
    BannerView smartBannerView;//スマートバナー広告
    InterstitialAd interstitial;//全面広告
    RewardBasedVideoAd rewardBasedVideo;//リワード広告1つ目

    /// <summary>
    /// Set only by the rewarded callback and read on close, so closing the video early grants
    /// nothing.
    /// </summary>
    bool isCompletedVideo = false;//動画最後まで見たか
    /// <summary>
    /// Guards the one-time event hookup on the shared rewarded video instance, since adding the
    /// handlers again would run every callback more than once per video.
    /// </summary>
    bool isInitRewardedVideo = false;

    #endregion


    //テストモードは本番用にするときは必ずfalseに
    public bool isTestMode = false;

    void Start()
    {
        // Initializes the SDK before any request is made; the other methods assume this has
        // already run.
        Init();
    }

    //初期設定
    public void Init()
    {
        Debug.Log("AdMob初期設定");
        // Both branches overwrite this value, so it never reaches Initialize.
        string androidAppId = "unexpected_platform";


        if (isTestMode)
        {
            //テスト画面
            androidAppId = "ca-app-pub-3940256099942544~3347511713";
        }
        else
        {
            //本番用
            androidAppId = "YOUR_ADMOB_APP_ID";
        }

        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(androidAppId);
    }

    //バナー用
    #region

    //バナーを作る
    public void RequestBanner()
    {
        //unityエディタ用
        string adUnitIdBanner = "unused";

        //テスト
        if (isTestMode)
        {
            //テスト画面
            adUnitIdBanner = "ca-app-pub-3940256099942544/6300978111";
        }
        else
        {
            //本番用
            adUnitIdBanner = "YOUR_BANNER_AD_UNIT_ID";
        }

        // Destroys any earlier banner before making a new one, so a second request does not leave
        // the old view on screen.
        if (bannerView != null)
        {
            bannerView.Destroy();
        }

        // Create a 320x50 banner at the top of the screen.
        bannerView = new BannerView(adUnitIdBanner, AdSize.Banner, AdPosition.TopRight); //TopRight

        // 広告イベント発生時のコールバックをレジスト.
        bannerView.OnAdLoaded += HandleOnAdLoaded;
        // Every banner instance needs its own subscriptions because each new BannerView starts
        // with no handlers.
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        bannerView.OnAdOpening += HandleOnAdOpened;
        bannerView.OnAdClosed += HandleOnAdClosed;
        bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        // Same empty request as the other formats; targeting would be added to this builder.
        AdRequest request = new AdRequest.Builder().Build();//広告リクエストを構築

        //広告をロードして広告表示
        bannerView.LoadAd(request);
    }

    //バナーを作って広告を表示させる
    public void ShowBanner()
    {
        //バナーが広告を出していない場合
        if (bannerView == null)
        {
            //広告リクエスト
            RequestBanner();
        }
    }

    //バナーを消す
    public void HideBanner()
    {
        // Nulling the field after Destroy is what lets ShowBanner request a fresh banner next
        // time.
        if (bannerView != null)
        {
            bannerView.Destroy();
            bannerView = null;
        }
    }

    // CSharp implementation of GoogleMobileAds.Api.IBannerClient.OnAdLoaded.
    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        // Moves the radar to the top left corner with a fixed offset once a banner has loaded. The
        // medium rectangle uses this same handler, so it moves the radar too.
        GameManager.Instance.radarBase.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        GameManager.Instance.radarBase.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        GameManager.Instance.radarBase.GetComponent<RectTransform>().anchoredPosition = new Vector2(640, -120);

        //バナーが開いた
        print("Admobバナーをロード");
    }

    // CSharp implementation of GoogleMobileAds.Api.IBannerClient.OnAdFailedToLoad.
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("Admobバナーのロードに失敗: " + args.Message);
    }

    // CSharp implementation of GoogleMobileAds.Api.IBannerClient.OnAdOpened.
    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        print("Admobバナーを開いた");

    }

    // CSharp implementation of GoogleMobileAds.Api.IBannerClient.OnAdClosed.
    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        print("Admobバナーを閉じた");
    }

    // CSharp implementation of GoogleMobileAds.Api.IBannerClient.OnAdLeavingApplication.
    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        print("Admobバナー　アプリを去る");
    }
    #endregion

    //スマートバナー用
    #region
    public void RequestSmartBanner()
    {
        //unityエディタ用
        string adUnitIdBanner = "unused";

        //テスト
        if (isTestMode)
        {
            //テスト画面
            adUnitIdBanner = "ca-app-pub-3940256099942544/6300978111";
        }
        else
        {
            //本番用
            adUnitIdBanner = "YOUR_RECTANGLE_AD_UNIT_ID";
        }

        // Replaces any earlier rectangle ad, as RequestBanner does for the banner.
        if (smartBannerView != null)
        {
            smartBannerView.Destroy();
        }

        // Medium rectangle centred on screen, shown while its field is non-null.
        smartBannerView = new BannerView(adUnitIdBanner, AdSize.MediumRectangle, AdPosition.Center);

        // 広告イベント発生時のコールバックをレジスト.
        smartBannerView.OnAdLoaded += HandleOnAdLoaded;
        // Shares the banner handlers, so load logs and the radar layout change come from either
        // view.
        smartBannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        smartBannerView.OnAdOpening += HandleOnAdOpened;
        smartBannerView.OnAdClosed += HandleOnAdClosed;
        smartBannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        AdRequest request = new AdRequest.Builder().Build();//広告リクエストを構築

        //広告をロードして広告表示
        smartBannerView.LoadAd(request);
    }

    //スマートバナーを作って広告を表示させる
    public void ShowSmartBanner()
    {
        //スマートバナーが広告を出していない場合
        if (smartBannerView == null)
        {
            //広告リクエスト
            RequestSmartBanner();
        }
    }

    //スマートバナーを消す
    public void HideSmartBanner()
    {
        // Clearing the field lets ShowSmartBanner create the ad again.
        if (smartBannerView != null)
        {
            smartBannerView.Destroy();
            smartBannerView = null;
        }
    }
    #endregion

    //全面広告用
    #region
    /// <summary>
    /// 全面広告を表示する準備
    /// </summary>
    public void ShowInters()
    {
        // Every call builds and loads a new interstitial; it appears only when the load finishes.
        RequestInterstitial();
    }

    //全面広告
    void RequestInterstitial()
    {
        //unityエディタ用
        string adUnitIdInterstitial = "unused";

        //テスト
        if (isTestMode)
        {
            //テスト画面
            adUnitIdInterstitial = "ca-app-pub-3940256099942544/1033173712";
        }
        else
        {
            adUnitIdInterstitial = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        }


        // A previous interstitial not yet closed is released before the new one replaces it.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        // Initialize an InterstitialAd.
        interstitial = new InterstitialAd(adUnitIdInterstitial);

        // DOnAdLoaded 広告表示完了
        interstitial.OnAdLoaded += HandleOnInterstitialLoaded;
        // DOnAdFailedToLoad 広告表示失敗
        interstitial.OnAdFailedToLoad += HandleOnInterstitialFailedToLoad;
        // DOnAdOpening 広告開く瞬間
        interstitial.OnAdOpening += HandleOnInterstitialOpened;
        // DOnAdClosed 広告閉じたあと
        interstitial.OnAdClosed += HandleOnInterstitialClosed;
        // DOnAdLeavingApplication アプリを去る
        interstitial.OnAdLeavingApplication += HandleOnInterstitialLeavingApplication;

        // Load the interstitial with the request.
        AdRequest request = new AdRequest.Builder().Build();
        // The ad is shown from the loaded callback, not here, so the loading panel stays up until
        // load success or failure.
        interstitial.LoadAd(request);

        AdManager.Instance.loadAdPanel.SetActive(true);
    }
    #endregion

    // CSharp implementation of GoogleMobileAds.Api.IIntersitialAdClient.OnInterstitialLoaded.
    public void HandleOnInterstitialLoaded(object sender, EventArgs args)
    {
        print("Admob全面をロード");
        // Shows as soon as it loads, so a slow load makes the ad appear late.
        interstitial.Show();
        AdManager.Instance.loadAdPanel.SetActive(false);
    }

    // CSharp implementation of GoogleMobileAds.Api.IIntersitialAdClient.OnInterstitialFailedToLoad.
    public void HandleOnInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("Admob全面のロードに失敗: " + args.Message);
        // A failed interstitial only hides the panel; unlike rewarded video it does not fall back
        // to the other network.
        AdManager.Instance.loadAdPanel.SetActive(false);
    }

    // CSharp implementation of GoogleMobileAds.Api.IIntersitialAdClient.OnInterstitialOpened.
    public void HandleOnInterstitialOpened(object sender, EventArgs args)
    {
        print("Admob全面を開いた");

    }

    //全面広告　終わったら
    // CSharp implementation of GoogleMobileAds.Api.IIntersitialAdClient.OnInterstitialClosed.
    public void HandleOnInterstitialClosed(object sender, EventArgs args)
    {
        print("Admob全面を閉じた");

        // Releases the native ad after closing; each display needs a new RequestInterstitial.
        interstitial.Destroy();
        interstitial = null;
    }

    // CSharp implementation of GoogleMobileAds.Api.IIntersitialAdClient.OnInterstitialLeavingApplication.
    public void HandleOnInterstitialLeavingApplication(object sender, EventArgs args)
    {
        print("Admob全面　アプリを去る");
    }

    //リワード(報酬)広告
    //リワード広告
    public void ShowVideo()
    {
        Debug.Log("AdMobビデオ見る" + AdManager.Instance.adRewardType);
        RequestRewardedVideo();
    }

    /// <summary>
    /// Loads a rewarded video and shows it as soon as it arrives.
    /// </summary>
    private void RequestRewardedVideo()
    {
        //unityエディタ用
        string adUnitIdRewardedVideo = "unexpected_platform";

        //テスト
        if (isTestMode)
        {
            //テスト画面
            adUnitIdRewardedVideo = "ca-app-pub-3940256099942544/5224354917";
        }
        else
        {
            
            //本番用
            adUnitIdRewardedVideo = "YOUR_REWARDED_AD_UNIT_ID";
        }

        if (isInitRewardedVideo == false)
        {

            // RewardBasedVideoAd is a singleton, so its handlers are attached only once and stay
            // across requests.
            rewardBasedVideo = RewardBasedVideoAd.Instance;


            // Called when an ad request has successfully loaded.
            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for watching a video.
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

            isInitRewardedVideo = true;
        }



        // Load the rewarded video ad with the request.
        AdRequest request = new AdRequest.Builder().Build();
        // Loads with the unit id chosen above on every call, even when the handlers are already
        // attached.
        rewardBasedVideo.LoadAd(request, adUnitIdRewardedVideo);

        AdManager.Instance.loadAdPanel.SetActive(true);
    }

    // CSharp implementation of GoogleMobileAds.Api.IRewardBasedVideoAdClient.OnRewardedVideoLoaded.
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("AdMobリワードビデオをロード");
        rewardBasedVideo.Show();
        AdManager.Instance.loadAdPanel.SetActive(false);
    }

    // CSharp implementation of GoogleMobileAds.Api.IRewardBasedVideoAdClient.OnRewardedVideoFailedToLoad.
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("AdMobリワードビデオをロードに失敗: " + args.Message);
        // Marks AdMob as failed so UnityAds will not bounce back here, which stops the two
        // networks calling each other forever.
        AdManager.Instance.isFailedAdMob = true;
        // Tries UnityAds only when it has not failed already. Otherwise both networks have failed
        // and the player gets an error popup.
        if (AdManager.Instance.isFailedUnityAds == false)
        {

            AdManager.Instance._UnityAds.ShowVideo();
            string eventName = ((DebugManager.Instance.isDebug) ? "DEBUG_" : string.Empty) + "動画視聴の失敗";
            var eventDictionary = new Dictionary<string, object>() { { "ADNW", "AdMob" } };
            Analytics.CustomEvent(eventName, eventDictionary);
        }
        //unityも失敗
        else
        {
            AdManager.Instance.loadAdPanel.SetActive(false);
            GameManager.Instance.PopUpText("エラー", "動画の取得に失敗しました\nしばらくたってから\nやりなおしてください");
            SoundManager.Instance.PlaySE(SoundManager.Instance.SE_error);
        }

        // Initializes the SDK again after a failure before the next attempt.
        Init();
    }

    // CSharp implementation of GoogleMobileAds.Api.IRewardBasedVideoAdClient.OnRewardedVideoOpened.
    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        // Pauses the music while the video plays and resumes it in the close handler.
        SoundManager.Instance.PauseBGM(true);
        print("AdMobリワードビデオを開いた");
    }

    // CSharp implementation of GoogleMobileAds.Api.IRewardBasedVideoAdClient.OnRewardedVideoStarted.
    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("AdMobリワードビデオをスタート");
    }

    // CSharp implementation of GoogleMobileAds.Api.IRewardBasedVideoAdClient.OnRewardedVideoRewarded.
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print("AdMobリワードビデオを報酬付与" + amount.ToString() + " " + type);
        // The reward is deferred until close so it is granted after the player returns to the
        // game.
        isCompletedVideo = true;
    }

    // CSharp implementation of GoogleMobileAds.Api.IRewardBasedVideoAdClient.OnRewardedVideoClosed.
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        SoundManager.Instance.PauseBGM(false);
        print("AdMobリワードビデオをクローズ");
        if (isCompletedVideo)
        {
            // Cleared before granting, so a later close without a completed video gives no reward.
            isCompletedVideo = false;
            AdManager.Instance.GetReward();
        }
    }

    // CSharp implementation of GoogleMobileAds.Api.IRewardBasedVideoAdClient.OnRewardedVideoLeftApplication.
    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("AdMobリワードビデオ　アプリを去る");
    }
}
