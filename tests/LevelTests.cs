/*
 * Drives the game through level-ups, the rank and pockle-count tables, the level reward, food taps
 * and the god's waiting bonus. Each test builds its own finished-tutorial save with
 * Play.FinishedSave and enters the park. It then acts through taps, clicks and calls on the
 * session, and checks both the saved prefs and the live GameManager or TouchManager state. Most
 * tests end with Play.NoExceptions, so an exception logged by any script fails the test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        /// <summary>
        /// A time 100 seconds before now, as a string; put in a TIME_FULL_* key, it marks that
        /// stock's full time as already passed, so entering refills the stock.
        /// </summary>
        static string Past => (Play.Now - 100).ToString();

        [Fact]
        public void HeartsPastTheThresholdLevelUpAndOpenTheNextArea()
        {
            // Level 2 with 40 points and one pockle left whose full time has passed, so entering
            // brings pockles to find.
            Play.FinishedSave(("LEVEL", 2), ("LEVEL_POINT", 40), ("DICT_FOUND_COUNT", "|Haramaki:1"), ("REST_POCKLE_VALUE", 1), ("TIME_FULL_POCKLE", Past));
            var s = Play.Enter();
            var game = Play.Get<GameManager>();
            // Before the level-up, the close object at index 1 is active, which keeps area 1 shut.
            Assert.True(game.closeObjs[1].activeSelf);
            // Play.Find taps the pockle up to 30 times and returns true only once its object has
            // been destroyed.
            Assert.True(Play.Find(s, Play.Pockles[0]));
            // Collect taps every heart not yet swiped and then waits 3 seconds for the counts to
            // settle.
            Play.Collect(s);
            Assert.Equal(3, PlayerPrefs.GetInt("LEVEL"));
            Assert.Equal(10, PlayerPrefs.GetInt("LEVEL_POINT"));        // 70 counted past 60: the 10 over is carried
            // After reaching level 3, the next threshold is expected to be 150.
            Assert.Equal(150, game.nextLevelUpPoint);
            Assert.True(game.canvasLevelUp.activeSelf);
            Assert.False(game.closeObjs[1].activeSelf);                  // rank 2 opens area 1
            Assert.True(game.closeObjs[2].activeSelf);
            // Waits 2 seconds before closing the level-up canvas; after closing, the main UI
            // canvas must be showing again.
            s.Wait(2);
            s.Execute("click LevelCloseBtn");
            Assert.True(game.canvasUI.activeSelf);
            Play.NoExceptions();
        }

        [Fact]
        public void ThresholdsRanksAndTheRewardsFromLevelFour()
        {
            // Level 20 with nothing else set, to read a threshold beyond the table's end and the
            // reward that comes with the level-up canvas.
            Play.FinishedSave(("LEVEL", 20));
            var s = Play.Enter();
            var game = Play.Get<GameManager>();
            Assert.Equal(4000, game.nextLevelUpPoint);                 // past the end of LevelData
            // GetGroundRank climbs by one every two levels: levels 1 and 2 give rank 1, and levels
            // 11 and 12 give rank 6.
            Assert.Equal(new[] { 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6 }, Enumerable.Range(1, 12).Select(game.GetGroundRank));
            // GetMaxPockleValue at levels 1, 2, 4, 7, 8, 13 and 14; for example, levels 4 and 7
            // both allow 3 pockles, and level 8 allows 4.
            Assert.Equal(new[] { 1, 2, 3, 3, 4, 4, 5 }, new[] { 1, 2, 4, 7, 8, 13, 14 }.Select(game.GetMaxPockleValue));
            // Opening the level-up canvas with false on a save with no gold hearts or tickets is
            // expected to grant exactly 100 gold hearts and one ticket.
            s.Execute("call GameManager OpenLevelUpCanvas false");
            Assert.Equal((100, 1), (PlayerPrefs.GetInt("GOLD_HEART"), PlayerPrefs.GetInt("TICKET")));
        }

        [Fact]
        public void AFoodTapGivesItsHeartsOnceAndTheStockRefills()
        {
            // Level 4 with one food left and the food's full time passed.
            Play.FinishedSave(("LEVEL", 4), ("REST_FOOD_VALUE", 1), ("TIME_FULL_FOOD", Past));
            var s = Play.Enter();
            var game = Play.Get<GameManager>();
            Assert.Equal(3, game.foodBox.transform.childCount);            // the full time has passed: 3 again
            var food = game.foodBox.transform.GetChild(0).gameObject;
            // Taps the first food up to 10 times, 3 seconds apart, and stops as soon as the object
            // is destroyed.
            for (int i = 0; i < 10 && food; i++) { s.Tap(food); s.Wait(3); }    // walking up to it if far
            // Clicks through any message panel the food tap opened before the saved values are
            // read.
            Play.Read(s);
            Assert.Equal(20, PlayerPrefs.GetInt("HEART"));                 // tier 0 food: 2 hearts
            // One food is eaten from the refilled 3, leaving 2 saved and 2 on the box.
            Assert.Equal(2, PlayerPrefs.GetInt("REST_FOOD_VALUE"));
            Assert.Equal(2, game.foodBox.transform.childCount);
            // Eating from a full stock sets a new full time about 600 seconds ahead; the range
            // allows ten seconds of slack for the time the test takes.
            Assert.InRange(PlayerPrefsEx.GetLong("TIME_FULL_FOOD") - Play.Now, 590, 600);
            // Index 4 of the challenge array is expected to read 1 after this single food tap.
            Assert.Equal(1, PlayerPrefsEx.GetIntArray("ARRAY_CHALLENGE_VALUE")[4]);
            Assert.True(PlayerPrefsEx.GetBool("IS_FINISHED_FOOD_EXPLAIN"));
            game.CreateFood();                                             // within the full time: no refill
            Assert.Equal(2, game.foodBox.transform.childCount);
            Play.NoExceptions();
        }

        [Fact]
        public void TheGodGivesTheWaitingBonusAndDoublesItThroughAVideo()
        {
            // The pockle full time is 600 seconds ahead, so no pockles are added, and the last
            // waiting bonus was taken 2 hours and 10 seconds ago.
            Play.FinishedSave(("LEVEL", 4), ("TIME_FULL_POCKLE", (Play.Now + 600).ToString()), ("TIME_LAST_GET_WAIT_BONUS", (Play.Now - 2 * 3600 - 10).ToString()));
            var s = Play.Enter();
            var touch = Play.Get<TouchManager>();
            // 7210 seconds since the last bonus convert to 6.
            Assert.Equal(6, touch.ValueConvertWaitingTime(2 * 3600 + 10));
            // Anything under an hour gives 0; exactly 3600 gives 5, 30 hours give 16, and 60 days
            // give 30.
            Assert.Equal(new[] { 0, 5, 16, 30 }, new long[] { 3599, 3600, 30 * 3600, 60L * 24 * 3600 }.Select(touch.ValueConvertWaitingTime));
            s.Tap(Play.Get<PockleManager>().god.GetComponent<GodScript>().core);
            Play.Read(s);
            Assert.True(Play.Get<GameManager>().popupGetWaitingBonus.activeSelf);
            // For this wait, the popup is expected to show 60.
            Assert.Equal("60", Play.Get<GameManager>().getWaitingBonusText.text);
            // Doubling through the video, with 4 seconds for it to play, is expected to leave 120
            // hearts and 20 gold hearts saved.
            s.Execute("click DoubleGodHeartBtn");
            s.Wait(4);
            Assert.Equal((120, 20), (PlayerPrefs.GetInt("HEART"), PlayerPrefs.GetInt("GOLD_HEART")));
            // Claiming the bonus resets the last-bonus time to about now, so the elapsed time
            // converts back to 0.
            Assert.Equal(0, touch.ValueConvertWaitingTime(Play.Now - PlayerPrefsEx.GetLong("TIME_LAST_GET_WAIT_BONUS")));
            Play.NoExceptions();
        }
    }
}
