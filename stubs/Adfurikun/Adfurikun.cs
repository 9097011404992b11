// Stand-in for the ADFURIKUN SDK's Unity components (global namespace): the reward video utility
// and the native video view utility. Ads prepare / load on a later frame and a played reward video
// plays to its end (start, finish, close), all through the player loop. Test-only switches:
// AdfurikunMovieRewardUtility.failLoad / failShow and AdfurikunMovieNativeAdViewUtility.failLoad / failShow.
using System;
using UnityEngine;

/// <summary>The reward video: prepares on the frame after it is enabled (onPrepareSuccess);
/// playMovieReward plays it: onStartPlaying, onFinishPlaying, onCloseAd on the next three frames,
/// then the next video prepares.</summary>
public class AdfurikunMovieRewardUtility : MonoBehaviour
{
    /// <summary>TEST-ONLY switch, set by a test's own call and nothing else: while true no video is
    /// prepared (isPreparedMovieReward is false, preparing answers onNotPrepared).</summary>
    public static bool failLoad;
    /// <summary>TEST-ONLY switch, set by a test's own call and nothing else: while true playing
    /// answers onFailedPlaying.</summary>
    public static bool failShow;

    public string appID = "adfurikun_reward_app";
    /// <summary>The network key reported with the playing callbacks (6001 = UnityAds).</summary>
    public string adnetworkKey = "6001";

    public Action<string> onNotPrepared;
    public Action<string> onPrepareSuccess;
    public Action<string, string> onStartPlaying;
    public Action<string, string> onFinishPlaying;
    public Action<string, string> onFailedPlaying;
    public Action<string, string> onCloseAd;

    bool prepared, preparing;

    void OnEnable() { if (!prepared) Prepare(); }

    void Prepare()
    {
        if (preparing) return;
        preparing = true;
        EngineLoop.Later(1, () =>
        {
            preparing = false;
            if (!this) return;
            prepared = true;
            if (failLoad) onNotPrepared?.Invoke(appID); else onPrepareSuccess?.Invoke(appID);
        });
    }

    public bool isPreparedMovieReward() => prepared && !failLoad;

    public void playMovieReward()
    {
        if (!isPreparedMovieReward()) { EngineLoop.Later(1, () => { if (this) onNotPrepared?.Invoke(appID); }); return; }
        prepared = false;
        string key = adnetworkKey;
        if (failShow)
        {
            EngineLoop.Later(1, () => { if (this) onFailedPlaying?.Invoke(appID, key); });
            EngineLoop.Later(1, () => { if (this) Prepare(); });
            return;
        }
        EngineLoop.Later(1, () => { if (this) onStartPlaying?.Invoke(appID, key); });
        EngineLoop.Later(2, () => { if (this) onFinishPlaying?.Invoke(appID, key); });
        EngineLoop.Later(3, () => { if (this) onCloseAd?.Invoke(appID, key); });
        EngineLoop.Later(3, () => { if (this) Prepare(); });
    }
}

/// <summary>The native video view: loadMovieNativeAdView loads on the next frame (onLoadFinish);
/// playMovieNativeAdView shows it (onPlayStart on the next frame, onPlayFinish the frame after)
/// until hideMovieNativeAdView. Keeps its place, visibility, pause and auto-reload state.</summary>
public class AdfurikunMovieNativeAdViewUtility : MonoBehaviour
{
    /// <summary>TEST-ONLY switch, set by a test's own call and nothing else: while true a load
    /// answers onLoadError.</summary>
    public static bool failLoad;
    /// <summary>TEST-ONLY switch, set by a test's own call and nothing else: while true playing
    /// answers onPlayError.</summary>
    public static bool failShow;

    public string appID = "adfurikun_native_app";

    public Action<string> onLoadFinish;
    public Action<string, string> onLoadError;
    public Action<string> onPlayStart;
    public Action<string, bool> onPlayFinish;
    public Action<string, string> onPlayError;

    public bool isInitialized { get; private set; }
    public bool isLoaded { get; private set; }
    public bool isVisible { get; private set; }
    public bool isPaused { get; private set; }
    public bool isAutoReload { get; private set; } = true;
    /// <summary>The screen rectangle given by setMovieNativeAdView (x, y from the top left).</summary>
    public Rect viewRect { get; private set; }

    public void initializeMovieNativeAdView() => isInitialized = true;

    public void loadMovieNativeAdView()
    {
        bool fail = failLoad || !isInitialized;
        EngineLoop.Later(1, () =>
        {
            if (!this) return;
            if (fail) { isLoaded = false; onLoadError?.Invoke(appID, isInitialized ? "NO_AD" : "NOT_INITIALIZED"); return; }
            isLoaded = true;
            onLoadFinish?.Invoke(appID);
        });
    }

    public void setMovieNativeAdView(float x, float y, float width, float height) => viewRect = new Rect(x, y, width, height);

    public void playMovieNativeAdView()
    {
        if (!isLoaded) return;
        isVisible = true;
        isPaused = false;
        if (failShow) { EngineLoop.Later(1, () => { if (this) onPlayError?.Invoke(appID, "PLAY_ERROR"); }); return; }
        EngineLoop.Later(1, () => { if (this && isVisible && !isPaused) onPlayStart?.Invoke(appID); });
        EngineLoop.Later(2, () => { if (this && isVisible && !isPaused) onPlayFinish?.Invoke(appID, true); });
    }

    public void hideMovieNativeAdView() => isVisible = false;
    public void pauseMovieNativeAdView() => isPaused = true;
    public void stopAutoReload() => isAutoReload = false;
    public void startAutoReload() => isAutoReload = true;
}
