/*
 * Xunit tests of the ad flow, each run through the Play helper: FinishedSave seeds saved keys,
 * Enter loads the game, and Execute, Wait and Frame drive it before the asserts read PlayerPrefs
 * and component fields. The tests check which network each video goes to, how a failed load falls
 * back, the weighted choice, and when the banner is shown. Tests that turn on a static failLoad
 * flag turn it off again in finally, so a failing assert does not leave later tests with failing
 * loads.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Tests
{
    public class AdTests
    {
        /// <summary>
        /// Play.Now plus 600 as a string, put in TIME_FULL_POCKLE. The hour locks below are checked
        /// against 3600, so this is ten minutes ahead.
        /// </summary>
        static string Future => (Play.Now + 600).ToString();

        [Fact]
        public void TheWeightsComeFromTheServerAndTheTvPockleAndAFreeDecorationComeAfterAVideo()
        {
            // With REST_POCKLE_VALUE at 0 and the refill time ahead, no pockle should be in the
            // park, so the one found after the video must be the TV pockle.
            Play.FinishedSave(("LEVEL", 5), ("DICT_FOUND_COUNT", "|Haramaki:1"), ("REST_POCKLE_VALUE", 0), ("TIME_FULL_POCKLE", Future));
            var s = Play.Enter();
            Assert.Equal("admob:40|unityads:30|adfuri:30", PlayerPrefs.GetString("VIDEO_AD_RATE"));
            Assert.Equal(30, Play.Get<AdManager>().dictVideoAdRate["adfuri"]);
            s.Execute("call AdManager WatchVideoAd_Pockle_FromButton");
            s.Wait(4);
            // Single throws unless exactly one pockle exists, which proves the video added just
            // one.
            var tv = Play.Pockles.Single();
            Assert.True(tv.GetComponent<PockleScript>().isVideoPockle);
            Assert.Equal(Play.Get<TVScreenTexture>().pocklePosObj.transform.position, tv.transform.position);
            Assert.True(Play.Get<GameManager>().isAddedVideoPockle);
            Assert.True(Play.Find(s, tv));
            Assert.Equal(0, PlayerPrefs.GetInt("REST_POCKLE_VALUE"));                // the TV pockle was never counted in

            s.Execute("call GameManager OpenCanvas 3");
            s.Execute("call DecorationManager ChangeTab 0");                         // the video tab
            s.Execute("click tentorange");
            s.Execute("click PurchaseBtn");
            s.Wait(4);
            Assert.Equal("|tentorange:1", PlayerPrefs.GetString("PURCHASED_DECORATIONS_VALUE"));
            Assert.Equal("tentorange", Play.Get<DecorationManager>().buildObj.name);
            // The 3590 to 3600 range leaves up to 10 seconds between writing the lock end and
            // reading Play.Now, so the check holds even if the wait counted toward it.
            Assert.InRange(PlayerPrefsEx.GetLong("TIME_END_DECO_LOCK") - Play.Now, 3590, 3600);
            Play.Get<DecorationManager>().CheckVideoDecoLock();
            Assert.True(Play.Get<DecorationManager>().videoBtnTimerText.gameObject.activeSelf);   // locked an hour
            // Index 3 of the challenge array counts videos watched: one for the TV pockle and one
            // for the decoration.
            Assert.Equal(2, PlayerPrefsEx.GetIntArray("ARRAY_CHALLENGE_VALUE")[3]);   // two videos watched
            Play.NoExceptions();
        }

        [Fact]
        public void AFailedNetworkFallsBackAndTwoFailuresShowTheError()
        {
            Play.FinishedSave(("TICKET", 0), ("TIME_FULL_POCKLE", Future), ("IS_FINISHED_UNITYADS_FIRST_VIEW", 1), ("VIDEO_AD_RATE", "admob:0|unityads:100|adfuri:0"));
            var s = Play.Enter();
            var ads = Play.Get<AdManager>();
            // Sets the weights directly as well as seeding them, so the pick is Unity Ads whatever
            // the fetch during Enter left in the dictionary.
            ads.dictVideoAdRate = new System.Collections.Generic.Dictionary<string, int> { { "admob", 0 }, { "unityads", 100 }, { "adfuri", 0 } };
            Advertisement.failLoad = true;
            try
            {
                s.Execute("call AdManager WatchVideoAd Ticket");                       // Unity Ads is not ready: AdMob plays it
                s.Wait(4);
                Assert.True(ads.isFailedUnityAds);
                Assert.Equal(1, PlayerPrefs.GetInt("TICKET"));
                // Now both networks fail, so the second request must give no ticket and open the
                // error popup.
                MobileAds.failLoad = true;
                s.Execute("call AdManager WatchVideoAd Ticket");
                s.Wait(4);
                Assert.Equal(1, PlayerPrefs.GetInt("TICKET"));
                Assert.Equal("エラー", Play.Get<GameManager>().popUpMessageTitle.text);
            }
            finally { Advertisement.failLoad = false; MobileAds.failLoad = false; }
        }

        [Fact]
        public void WeightedChoiceAndRemovedVideoAds()
        {
            Play.FinishedSave(("TIME_FULL_POCKLE", Future), ("IS_PURCHASED_REMOVE_VIDEO_ADS", 1));
            var s = Play.Enter();
            var system = Play.Get<SystemManager>();
            // With every weight zero the choice returns "none" and not one of the names.
            Assert.Equal("none", system.GetRandomProbability(new[] { "a", "b" }, new[] { 0, 0 }));
            // Fifty draws with only "b" weighted above zero must all give "b".
            Assert.All(Enumerable.Range(0, 50), _ => Assert.Equal("b", system.GetRandomProbability(new[] { "a", "b", "c" }, new[] { 0, 5, 0 })));
            // Weights 1 and 3 give "b" with chance 3/4, about 1500 of 2000 draws. The range allows
            // 150 either way.
            var picks = Enumerable.Range(0, 2000).Select(_ => system.GetRandomProbability(new[] { "a", "b" }, new[] { 1, 3 })).Count(x => x == "b");
            Assert.InRange(picks, 1350, 1650);                                      // 3 in 4
            s.Execute("call AdManager WatchVideoAd Ticket");                           // bought off: the reward at once
            Assert.Equal(1, PlayerPrefs.GetInt("TICKET"));
            // The first-view flag stays false, which shows the reward came without any ad network
            // being asked.
            Assert.False(PlayerPrefsEx.GetBool("IS_FINISHED_UNITYADS_FIRST_VIEW"));  // no network was asked
        }

        [Fact]
        public void ABadCachedConfigIsFetchedAgainAndNoConfigShowsNoBannerButPlaysTheFirstVideo()
        {
            // An empty cached VIDEO_AD_RATE must count as missing, so Enter fetches the weights
            // again.
            Play.FinishedSave(("TICKET", 0), ("TIME_FULL_POCKLE", Future), ("VIDEO_AD_RATE", ""));
            var s = Play.Enter();
            var ads = Play.Get<AdManager>();
            Assert.Equal(30, ads.dictVideoAdRate["adfuri"]);                        // the empty body was dropped and fetched again
            ads.HideBanner();
            // Clearing both weight dictionaries puts the manager back in its state before any
            // config arrived.
            ads.dictVideoAdRate.Clear();                                             // as before the first fetch
            ads.dictBannerAdRate.Clear();
            s.Execute("call AdManager ShowBanner");
            Assert.Empty(BannerView.shown);
            // Unlike the fallback test, IS_FINISHED_UNITYADS_FIRST_VIEW is not seeded here, so
            // this is the first video.
            s.Execute("call AdManager WatchVideoAd Ticket");                           // the first video goes to Unity Ads
            s.Wait(4);
            Assert.Equal(1, PlayerPrefs.GetInt("TICKET"));
        }

        [Fact]
        public void TheBannerShowsOnAnEmptyParkAndHides()
        {
            Play.FinishedSave(("TIME_FULL_POCKLE", Future), ("REST_POCKLE_VALUE", 0));
            var s = Play.Enter();
            // Opening and closing the menu brings the park back with no pockle, where the banner
            // is expected.
            s.Execute("call GameManager OpenMenu true");
            s.Wait(0.5f);
            s.Execute("call GameManager OpenMenu false");                             // back to an empty park
            s.Wait(0.5f);
            Assert.NotEmpty(BannerView.shown);
            s.Execute("tap HeartBox");                                                 // a UI tap leaves the ads as they are
            Assert.NotEmpty(BannerView.shown);
            s.Execute("call WebViewManager OpenPrivacyPolicy");
            Assert.Empty(BannerView.shown);
            s.Execute("key escape");                                                   // closing the web view brings it back
            s.Wait(0.5f);
            Assert.NotEmpty(BannerView.shown);
            // While the banner shows, the radar sits 640 across. After HideBanner and one frame it
            // must be back at 0.
            Assert.Equal(new Vector2(640, -120), Play.Get<GameManager>().radarBase.GetComponent<RectTransform>().anchoredPosition);
            Play.Get<AdManager>().HideBanner();
            // One frame passes before the checks, so the hide and the radar move are asserted
            // after an update.
            s.Frame();
            Assert.Empty(BannerView.shown);
            Assert.Equal(new Vector2(0, -120), Play.Get<GameManager>().radarBase.GetComponent<RectTransform>().anchoredPosition);
        }
    }
}
