/*
 * Two tests drive the tutorial and check the stage number that TutorialManager.tutorialNum holds.
 * The first plays a fresh save through scripted taps, drags, clicks and reads, asserting the stage
 * after each step up to the final value 100, and then re-enters to see that this value is kept.
 * The second sets tutorialNum by hand and calls each stage handler while another stage is active,
 * to show that a handler moves the number only from its own stage.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Read fresh on each use, so every assertion sees the manager's current stage rather than
        /// a value captured earlier.
        /// </summary>
        static float Stage => Play.Get<TutorialManager>().tutorialNum;

        [Fact]
        public void AFirstRunWalksTheTutorialToItsEnd()
        {
            Play.Save();
            var s = Play.Enter();
            s.Wait(3);
            // The fifth tap moves stage 0 to 1; the second test shows that four calls to CheckTap
            // still leave it at 0.
            for (int i = 0; i < 5; i++) { s.Execute("tap Area0"); s.Wait(1); }
            Assert.Equal(1, Stage);
            s.Wait(2);
            s.Execute("drag 400 0");
            s.Wait(2);
            Assert.Equal(2, Stage);
            // Touching the god's core is the first contact, which moves stage 2 straight to 3 and
            // skips any stage in between.
            s.Tap(Play.Get<PockleManager>().god.GetComponent<GodScript>().core);
            s.Wait(2);
            Assert.Equal(3, Stage);
            Play.Read(s);                           // the fountain
            s.Wait(4);
            Play.Read(s);
            s.Execute("click MenuButton");
            s.Execute("click DecorationTab");
            Play.Read(s);                           // the cardboard is given
            // The spotlight must already target the second decoration button, the one that is
            // clicked next.
            Assert.Same(Play.Get<DecorationManager>().decoBtnList[1], Play.Get<TutorialManager>().spotLightGoalObj);
            s.Execute("click cardboard");
            Play.Read(s);
            s.Execute("click BtnComplete");
            s.Wait(2);
            Assert.Equal(4, Stage);
            Play.Read(s);
            s.Wait(2);
            Assert.True(Play.Find(s, Play.Pockles[0]));
            Assert.Equal(5, Stage);
            Play.Read(s);
            Play.Collect(s);                        // level 2
            s.Execute("click LevelCloseBtn");
            // Collect followed by closing the level window completes level 2, which moves stage 5
            // to 6.
            Assert.Equal(6, Stage);
            Play.Read(s);
            s.Execute("click TutorialPanelClose");
            Assert.Equal(7, Stage);
            Play.Read(s);
            Play.WaitReal(s, 2.5f);                 // two pockles come
            Assert.Equal(2, Play.Pockles.Count);
            // This loop ends only if each successful find shrinks Play.Pockles, and both arrivals
            // must be found.
            while (Play.Pockles.Count > 0) { Assert.True(Play.Find(s, Play.Pockles[0])); Play.Read(s); }
            Play.Collect(s);                        // level 3
            s.Execute("click LevelCloseBtn");
            // The find at stage 7 gave 8, and closing level 3 then moves 8 to 9.
            Assert.Equal(9, Stage);
            Play.Read(s);
            // This read jumps straight from 9 to the finished value 100.
            Assert.Equal(100, Stage);
            Assert.True(PlayerPrefsEx.GetBool("IS_FINISHED_TUTORIAL"));
            Assert.True(Play.Get<GameManager>().canvasUI.activeSelf);
            Assert.Equal(5, PlayerPrefs.GetInt("TICKET"));
            Play.NoExceptions();
            s.Execute("quit");

            // After quitting, a new entry must load stage 100 rather than restart the tutorial.
            Play.Enter();
            Assert.Equal(100, Stage);
        }
    

        [Fact]
        public void EachStepAcceptsOnlyItsOwnStage()
        {
            Play.Save();
            var s = Play.Enter();
            var t = Play.Get<TutorialManager>();
            // Starting at 1 shows that taps made outside stage 0 are ignored even when there are
            // five of them.
            t.tutorialNum = 1;
            for (int i = 0; i < 5; i++) t.CheckTap();          // taps count only at stage 0
            Assert.Equal(1, Stage);
            t.tutorialNum = 0;
            for (int i = 0; i < 4; i++) t.CheckTap();
            Assert.Equal(0, Stage);
            t.CheckTap();
            Assert.Equal(1, Stage);

            Play.Get<PockleManager>().SetGodMode(DataManager.GodMode.Park);
            t.FirstContactToGod();                               // the god counts only at stage 2
            Assert.Equal(1, Stage);
            t.tutorialNum = 2;
            t.FirstContactToGod();
            Assert.Equal(3, Stage);

            t.CompleteLevel2();                                  // level 2 closes stage 5 only
            t.CompleteLevel3();                                  // level 3 closes stage 8 only
            t.DeleteHaramaki();                                  // a find moves 4 to 5 and 7 to 8
            // All three handlers were called at stage 3, which none of them owns, so the stage is
            // unchanged.
            Assert.Equal(3, Stage);
            t.tutorialNum = 4;
            t.DeleteHaramaki();
            Assert.Equal(5, Stage);
            // At stage 5 the level-3 handler does nothing, and only the level-2 handler advances
            // the stage.
            t.CompleteLevel3();
            Assert.Equal(5, Stage);
            t.CompleteLevel2();
            Assert.Equal(6, Stage);
            t.tutorialNum = 7;
            t.DeleteHaramaki();
            Assert.Equal(8, Stage);
            t.CompleteLevel2();
            Assert.Equal(8, Stage);
            t.CompleteLevel3();
            Assert.Equal(9, Stage);
            Play.NoExceptions();
        }
    }
}
