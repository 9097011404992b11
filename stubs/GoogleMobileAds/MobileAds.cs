// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): banners, interstitials and the rewarded video
// singleton. An ad loads on the next frame and a shown ad plays to its end, its callbacks firing
// during later frames through the player loop. Test-only switch: MobileAds.failLoad (every load
// fails with OnAdFailedToLoad while it is true); MobileAds.Reset() for a fresh process.
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable CS0067 // events the stand-in never raises (clicks that leave the app)

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>TEST-ONLY switch, set by a test's own call and nothing else: while true every
        /// ad load (banner, interstitial, rewarded video) fails with OnAdFailedToLoad.</summary>
        public static bool failLoad;
        /// <summary>The app ids Initialize was called with, in order.</summary>
        public static readonly List<string> initializedAppIds = new List<string>();

        public static void Initialize(string appId) => initializedAppIds.Add(appId);

        /// <summary>TEST-ONLY: a fresh process: forgets the rewarded video singleton (and the
        /// handlers attached to it), the live banners and the init record, and clears failLoad.</summary>
        public static void Reset()
        {
            failLoad = false;
            initializedAppIds.Clear();
            BannerView.shown.Clear();
            RewardBasedVideoAd.instance = null;
        }

        internal static AdFailedToLoadEventArgs NoFill() => new AdFailedToLoadEventArgs { Message = "No fill" };
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public int Width { get; }
        public int Height { get; }
        public AdSize(int width, int height) { Width = width; Height = height; }
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
    }

    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>A banner shows as soon as it has loaded and stays until Destroy.</summary>
    public class BannerView
    {
        /// <summary>The banners on screen now (loaded and not destroyed), for tests to look at.</summary>
        public static readonly List<BannerView> shown = new List<BannerView>();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public string adUnitId { get; }
        public AdSize size { get; }
        public AdPosition position { get; }
        public bool isLoaded { get; private set; }
        public bool isDestroyed { get; private set; }
        public bool isShown => shown.Contains(this);

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId; size = adSize; this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            bool fail = MobileAds.failLoad;
            EngineLoop.Later(1, () =>
            {
                if (isDestroyed) return;
                if (fail) { OnAdFailedToLoad?.Invoke(this, MobileAds.NoFill()); return; }
                isLoaded = true;
                if (!shown.Contains(this)) shown.Add(this);
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            isDestroyed = true;
            shown.Remove(this);
        }
    }

    /// <summary>A full-screen ad: Show opens it on the next frame and closes it the frame after.</summary>
    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public string adUnitId { get; }
        bool loaded, destroyed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            bool fail = MobileAds.failLoad;
            EngineLoop.Later(1, () =>
            {
                if (destroyed) return;
                if (fail) { OnAdFailedToLoad?.Invoke(this, MobileAds.NoFill()); return; }
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (!loaded || destroyed) { Debug.Log("Interstitial is not ready to be shown."); return; }
            loaded = false;
            EngineLoop.Later(1, () => OnAdOpening?.Invoke(this, EventArgs.Empty));
            EngineLoop.Later(2, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        public void Destroy() { destroyed = true; loaded = false; }
    }

    /// <summary>The rewarded video singleton. A shown video plays to its end: OnAdOpening and
    /// OnAdStarted on the next frame, then OnAdRewarded and OnAdClosed (in that order) the frame after.</summary>
    public class RewardBasedVideoAd
    {
        internal static RewardBasedVideoAd instance;
        public static RewardBasedVideoAd Instance => instance ?? (instance = new RewardBasedVideoAd());

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        bool loaded;
        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            bool fail = MobileAds.failLoad;
            EngineLoop.Later(1, () =>
            {
                if (fail) { OnAdFailedToLoad?.Invoke(this, MobileAds.NoFill()); return; }
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (!loaded) { Debug.Log("Rewarded video is not ready to be shown."); return; }
            loaded = false;
            EngineLoop.Later(1, () => OnAdOpening?.Invoke(this, EventArgs.Empty));
            EngineLoop.Later(1, () => OnAdStarted?.Invoke(this, EventArgs.Empty));
            EngineLoop.Later(2, () => OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 }));
            EngineLoop.Later(2, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
