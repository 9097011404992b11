/*
 * Checks that a game started on a save shows its values on the title, loads its pockles on
 * entering, schedules a notification while paused, and keeps everything across a quit and restart.
 * A save without the finished-tutorial flag starts from the defaults at the tutorial.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartTitleTapPausesAndQuitKeepTheSave()
        {
            var path = Play.FinishedSave(("LEVEL", 3), ("HEART", 120), ("GOLD_HEART", 50), ("TICKET", 4),
                ("DICT_FOUND_COUNT", "|Haramaki:2"), ("REST_POCKLE_VALUE", 2), ("TIME_FULL_POCKLE", (Play.Now + 600).ToString()),
                ("IS_ASKED_NOTIFICATION", 1), ("SETTING_ENABLE_NOTIFICATION", 1));
            // Start rather than Enter, so the title is still showing.
            var s = Play.Start();
            var game = Play.Get<GameManager>();
            Assert.True(game.canvasTitle.activeSelf);
            Assert.Equal("ID:" + PlayerPrefs.GetString("USER_ID"), game.userIDText.text);
            Assert.Equal((3, 120, 50, 4), (game.level, game.heart, game.goldHeart, game.ticket));

            s.Execute("call GameManager OpenTitle false");
            s.Wait(2);
            Assert.Equal(2, Play.Pockles.Count);
            Assert.True(game.canvasUI.activeSelf);

            s.Execute("pause");
            // Pausing schedules one notification, and resuming clears it.
            Assert.Single(UniLocalNotification.pending);
            s.Execute("resume");
            Assert.Empty(UniLocalNotification.pending);
            s.Execute("quit");

            Play.Start();
            game = Play.Get<GameManager>();
            Assert.Equal((3, 120, 50, 4), (game.level, game.heart, game.goldHeart, game.ticket));
            Assert.Equal(2, Play.Get<PockleManager>().dictFoundCount["Haramaki"]);
            // The finished save keeps tutorialNum at 100.
            Assert.Equal(100, Play.Get<TutorialManager>().tutorialNum);
        }

        [Fact]
        public void AFirstRunStartsFromTheDefaultsAndTheTutorial()
        {
            // Without IS_FINISHED_TUTORIAL, the saved 500 hearts are reset to 0, the level to 1
            // and the tutorial to step 0, with no pockles.
            Play.Save(("HEART", 500));
            var s = Play.Enter();
            Assert.Equal(0, PlayerPrefs.GetInt("HEART"));
            Assert.Equal(1, Play.Get<GameManager>().level);
            Assert.Equal(0, Play.Get<TutorialManager>().tutorialNum);
            Assert.Empty(Play.Pockles);
        }
    }
}
