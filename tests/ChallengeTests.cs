/*
 * Checks the daily challenges through their saved arrays. Play that lifts the food counter from 9
 * to 10 marks the challenge ready, and collecting it pays one TICKET just once. A day whose end
 * time has passed clears every counter and sets a new end at 23:59:59 today. State lives in the
 * PlayerPrefs keys ARRAY_CHALLENGE_VALUE, ARRAY_CHALLENGE_STATE and TIME_END_DAILY_CHALLENGE, read
 * back with PlayerPrefsEx.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ChallengeTests
    {
        [Fact]
        public void AChallengeReachedByPlayGivesItsRewardOnce()
        {
            // Counter 4 starts at 9, so one more food event brings it to 10; the day ends an hour
            // after Play.Now, so no reset happens during the test.
            Play.FinishedSave(("LEVEL", 4), ("ARRAY_CHALLENGE_VALUE", "0,0,0,0,9,0"), ("ARRAY_CHALLENGE_STATE", "0,0,0,0,0,0"),
                ("TIME_END_DAILY_CHALLENGE", (Play.Now + 3600).ToString()), ("TIME_FULL_FOOD", (Play.Now - 100).ToString()), ("IS_FINISHED_FOOD_EXPLAIN", 1));
            var s = Play.Enter();
            var food = Play.Get<GameManager>().foodBox.transform.GetChild(0).gameObject;
            // Food is tapped every 3 seconds until Unity's destroyed-object check makes food
            // false, or until 10 tries are spent.
            for (int i = 0; i < 10 && food; i++) { s.Tap(food); s.Wait(3); }
            Assert.Equal(new[] { 0, 0, 0, 0, 10, 1 }, PlayerPrefsEx.GetIntArray("ARRAY_CHALLENGE_VALUE"));   // the food row and the all-challenges row
            // State 1 marks a challenge as reached but not yet collected; collecting it below
            // moves the state to 2.
            Assert.Equal(1, PlayerPrefsEx.GetIntArray("ARRAY_CHALLENGE_STATE")[4]);
            Assert.True(Play.Get<GameManager>().challengeTabBudge.activeSelf);
            s.Execute("call GameManager OpenCanvas 4");
            s.Execute("click List4/getButton");
            Assert.Equal(1, PlayerPrefs.GetInt("TICKET"));
            Assert.Equal(2, PlayerPrefsEx.GetIntArray("ARRAY_CHALLENGE_STATE")[4]);
            s.Execute("call GameManager OpenCanvas 4");
            // A second click on getButton, with the state already 2, must leave TICKET at 1.
            s.Execute("click List4/getButton");
            Assert.Equal(1, PlayerPrefs.GetInt("TICKET"));                                         // once
            Play.NoExceptions();
        }

        [Fact]
        public void APassedDayResetsTheChallengesAndShowsTheNewDaysTime()
        {
            // Times here are seconds since year one (Ticks / TicksPerSecond); the counters start
            // non-zero, and the end is an hour ahead.
            Play.FinishedSave(("ARRAY_CHALLENGE_VALUE", "5,100,3,2,4,0"), ("ARRAY_CHALLENGE_STATE", "0,0,0,0,0,0"),
                ("TIME_END_DAILY_CHALLENGE", (DateTime.Now.Ticks / TimeSpan.TicksPerSecond + 3600).ToString()));
            var s = Play.Enter();
            s.Execute("call GameManager OpenCanvas 4");
            // The end time is changed on DataManager in memory, not in the save, and
            // UpdateRestTimeText is then called by hand to run the check.
            Play.Get<DataManager>().timeEndDailyChallenge = DateTime.Now.Ticks / TimeSpan.TicksPerSecond - 60;   // the day ends
            s.Execute("call ChallengeManager UpdateRestTimeText");
            Assert.Equal(new int[6], PlayerPrefsEx.GetIntArray("ARRAY_CHALLENGE_VALUE"));
            // The new end is today at 23:59:59 local time; for example, a run at 10:00 expects an
            // end 13 h 59 min 59 s later.
            var end = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).Ticks / TimeSpan.TicksPerSecond;
            Assert.Equal(end, PlayerPrefsEx.GetLong("TIME_END_DAILY_CHALLENGE"));
            Assert.DoesNotContain("-", Play.Get<ChallengeManager>().restTimeText.text);        // the new day's time, not the old negative one
            // Row 0 reads 0 out of 20 once its counter is reset to 0.
            Assert.Equal("0 / 20", Play.Get<ChallengeManager>().challengeLists[0].GetComponent<ChallengeUnitScript>().rateText.text);
        }
    }
}
