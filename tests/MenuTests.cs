/*
 * Checks the menu tabs, back-key handling, the fps and resolution settings, the notification
 * setting and the sound volumes through the running game. Park writes a finished-tutorial save
 * with the given keys and enters the park. Tests click named buttons and tabs, and send keys,
 * calls and slider moves through the session. They assert on GameManager's canvases, Application
 * and Screen settings, the camera's Blur effect, the notification stub's counters, and the
 * SoundManager's sliders and audio sources. The fps test restarts with quit and Play.Enter to
 * check what persisted.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        static Host.Session Park(params (string, object)[] save)
        {
            Play.FinishedSave(save);
            return Play.Enter();
        }

        [Fact]
        public void TheMenuOpensEachCanvasAndCloses()
        {
            // The pockle full time lies in the future, so no pockles are added.
            // IS_ALLOWED_OPEN_SHOP skips the shop's question, so tab 6 opens at once (ShopTests
            // covers the question).
            var s = Park(("TIME_FULL_POCKLE", (Play.Now + 600).ToString()), ("IS_ALLOWED_OPEN_SHOP", 1));
            var game = Play.Get<GameManager>();
            s.Execute("click MenuButton");
            s.Wait(0.5f);
            Assert.True(game.canvasMagic.activeSelf && game.canvasMenu.activeSelf);    // the menu opens on magic
            // Indexed by tab number, with slot 0 unused, so tab i lines up with canvas i and
            // CanvasMode i.
            var canvases = new[] { null, game.canvasZukan, game.canvasMagic, game.canvasDecoration, game.canvasChallenge, game.canvasSetting, game.canvasShop };
            for (int i = 1; i <= 6; i++)
            {
                s.Execute("click MenuTab" + i);
                Assert.True(canvases[i].activeSelf, "canvas " + i);
                // Each tab number casts directly to its CanvasMode value; for example, tab 2 gives
                // the magic mode.
                Assert.Equal((DataManager.CanvasMode)i, game.canvasMode);
            }
            // The camera blur is on while the menu is open and off once it closes.
            Assert.True(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled);
            s.Execute("call GameManager OpenMenu false");
            s.Wait(0.5f);
            Assert.False(game.canvasMenu.activeSelf);
            Assert.True(game.canvasUI.activeSelf);
            Assert.False(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled);
            Play.NoExceptions();
        }

        [Fact]
        public void TheBackKeyClosesThePopupThenTheMenuThenAsksToQuit()
        {
            var s = Park(("TIME_FULL_POCKLE", (Play.Now + 600).ToString()));
            var game = Play.Get<GameManager>();
            s.Execute("call GameManager OpenMenu true");
            s.Wait(0.5f);
            // A message popup is opened on top of the open menu, so three escapes peel back three
            // layers.
            game.PopUpText("title", "text");
            // The first escape closes only the popup and leaves the menu open.
            s.Execute("key escape");
            s.Wait(0.5f);
            Assert.False(game.popupMessage.activeSelf);
            Assert.True(game.canvasMenu.activeSelf);
            s.Execute("key escape");
            s.Wait(0.5f);
            Assert.False(game.canvasMenu.activeSelf);
            // With nothing left open, escape shows the quit confirmation; QuitApp then sets the
            // session's Quit flag.
            s.Execute("key escape");
            Assert.True(game.popupQuitApp.activeSelf);
            s.Execute("call SystemManager QuitApp");
            Assert.True(s.Quit);
        }

        [Fact]
        public void FpsAndResolutionToggleAndPersist()
        {
            var s = Park();
            var game = Play.Get<GameManager>();
            Assert.Equal(60, Application.targetFrameRate);
            // The original resolution is kept, so the halved sizes can be compared with it.
            var full = game.originalResolution;
            s.Execute("call GameManager OpenPopUpPerformanceSetting");
            // Turning fps off drops the target to 30 and saves false.
            s.Execute("click FpsToggle");
            Assert.Equal(30, Application.targetFrameRate);
            Assert.False(PlayerPrefsEx.GetBool("SETTING_FPS"));
            s.Execute("click ResolutionToggle");
            // Turning resolution off halves each side of the original, using integer division.
            Assert.Equal(((int)full.x / 2, (int)full.y / 2), (Screen.width, Screen.height));
            Assert.False(PlayerPrefsEx.GetBool("SETTING_RESOLUTION"));
            // Toggles on and then off again; the second halving must again start from the
            // original, not the half.
            s.Execute("click ResolutionToggle");
            s.Execute("click ResolutionToggle");
            Assert.Equal(((int)full.x / 2, (int)full.y / 2), (Screen.width, Screen.height));   // from the original: never a quarter
            s.Execute("click FpsToggle");
            Assert.Equal(60, Application.targetFrameRate);
            s.Wait(1);
            // After a second, the fps text has been refreshed and ends in "fps".
            Assert.EndsWith("fps", game.fpsText.text);
            // Quit, then Play.Enter restarts on the same save file; fps was turned back on, so 60
            // persists, while resolution stays off.
            s.Execute("quit");
            Play.Enter();
            Assert.Equal(60, Application.targetFrameRate);
            Assert.False(PlayerPrefsEx.GetBool("SETTING_RESOLUTION"));
            Assert.Equal(375, Screen.width);                                              // started at half
        }

        [Fact]
        public void TheNotificationToggleFollowsThePermission()
        {
            // Notifications start disabled in the save.
            var s = Park(("SETTING_ENABLE_NOTIFICATION", 0));
            var game = Play.Get<GameManager>();
            s.Execute("call GameManager OpenPopUpNotificationSetting");
            s.Execute("click NotificationToggle");
            Assert.True(PlayerPrefsEx.GetBool("SETTING_ENABLE_NOTIFICATION"));
            // The stub refuses permission until the finally block restores it, so later tests keep
            // the permitted default.
            UniLocalNotification.permitted = false;
            try
            {
                s.Execute("click NotificationToggle");                                     // off
                s.Execute("click NotificationToggle");                                     // on, but not permitted
                // Turning the toggle on without permission deletes the key rather than saving a
                // value.
                Assert.False(PlayerPrefs.HasKey("SETTING_ENABLE_NOTIFICATION"));
                // Reads the settings-open count first, so the single increase from closing the
                // popups can be measured.
                var opened = UniLocalNotification.openAppSettingCount;
                s.Execute("call GameManager CloseAllPopUp");
                Assert.Equal(opened + 1, UniLocalNotification.openAppSettingCount);       // the app's settings
            }
            finally { UniLocalNotification.permitted = true; }
        }

        [Fact]
        public void TheVolumeSlidersSaveTheVolumesAndTheBgmFollowsTheScene()
        {
            var s = Park(("SETTING_BGM_VOLUME", 4f), ("SETTING_SE_VOLUME", 7f));
            var sound = Play.Get<SoundManager>();
            Assert.Equal((4f, 7f), (sound.bgmSlider.value, sound.seSlider.value));
            // Volumes are kept on a 0 to 10 scale: a slider value of 4 gives an audio volume of
            // 0.4, and 2 reads as 20%.
            Assert.Equal(0.4f, sound.audioBGM.volume, 3);
            s.Execute("slide BGMSlider 2");
            Assert.Equal(2f, PlayerPrefs.GetFloat("SETTING_BGM_VOLUME"));
            Assert.Equal("20%", sound.bgmVolumeText.text);
            sound.PlayStoppableSE(sound.SE_magic, true);                                  // a looping SE, as the god's magic has
            s.Execute("slide SESlider 0");
            Assert.Equal(0f, PlayerPrefs.GetFloat("SETTING_SE_VOLUME"));
            // Stopping the looping SE with false must stop the source even though the SE volume is
            // now 0.
            sound.PlayStoppableSE(sound.SE_magic, false);
            Assert.False(sound.audioSE.isPlaying);                                        // it stops, muted or not
            // time is read before the 3-second wait; noon music is expected for 360 up to but not
            // including 1080, so 600 picks BGM_noon and 1200 picks BGM_night.
            var time = Play.Get<WeatherManager>().time;
            s.Wait(3);
            Assert.Same(time >= 360 && time < 1080 ? sound.BGM_noon : sound.BGM_night, sound.audioBGM.clip);   // the title music gave way to the park's
            Assert.True(sound.audioBGM.isPlaying);
            // With the SE volume at 0, PlaySE adds no one-shot, so the count is unchanged.
            var shots = sound.audioSE.oneShots.Count;
            sound.PlaySE(sound.SE_coin);
            Assert.Equal(shots, sound.audioSE.oneShots.Count);                            // SE off
        }
    }
}
