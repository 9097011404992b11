/*
 * Covers pockles appearing on entry, the number of taps needed to find one, double-coin hearts,
 * which creatures appear where, and putting back a pockle that has fallen below the ground. Each
 * test seeds a finished-tutorial save with a due pockle stock and enters the park, which fills the
 * park with pockles. The stock, found counts and heart totals are then read from PlayerPrefs,
 * PockleManager and GameManager.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PockleTests
    {
        static string Past => (Play.Now - 100).ToString();

        [Fact]
        public void DuePocklesAppearAndAFindGivesTheCreaturesHearts()
        {
            // Level 4 with an empty stock whose full time has passed.
            Play.FinishedSave(("LEVEL", 4), ("DICT_FOUND_COUNT", "|Haramaki:1"), ("REST_POCKLE_VALUE", 0), ("TIME_FULL_POCKLE", Past));
            var s = Play.Enter();
            // Entering refills the stock to 3 and spawns that many.
            Assert.Equal(3, Play.Pockles.Count);
            Assert.Equal(3, PlayerPrefs.GetInt("REST_POCKLE_VALUE"));
            Assert.True(Play.Find(s, Play.Pockles[0]));
            // Haramaki's found count rises from the saved 1 to 2.
            Assert.Equal(2, Play.Get<PockleManager>().dictFoundCount["Haramaki"]);
            // The find saves 30 hearts and 10 gold hearts straight away; after Collect, the live
            // GameManager totals match them.
            Assert.Equal((30, 10), (PlayerPrefs.GetInt("HEART"), PlayerPrefs.GetInt("GOLD_HEART")));
            Play.Collect(s);
            var game = Play.Get<GameManager>();
            Assert.Equal((30, 10), (game.heart, game.goldHeart));
            // The found pockle is taken from the stock, so 3 become 2.
            Assert.Equal(2, PlayerPrefs.GetInt("REST_POCKLE_VALUE"));
            Play.NoExceptions();
        }

        [Fact]
        public void TheSixthTapFindsAndDoubleCoinDoublesTheHearts()
        {
            Play.FinishedSave(("LEVEL", 1), ("DICT_FOUND_COUNT", "|Haramaki:1"), ("REST_POCKLE_VALUE", 1), ("TIME_FULL_POCKLE", Past),
                ("TIME_END_DOUBLE_COIN", (Play.Now + 300).ToString()));
            var s = Play.Enter();
            var pockle = Play.Pockles.Single();
            var core = pockle.GetComponent<PockleScript>().core;
            // Taps until the pockle is touching, since it may first need walking up to; the tap
            // that sets isTouching counts as the first, and the four after it make five.
            for (int i = 0; i < 20 && !pockle.GetComponent<PockleScript>().isTouching; i++) { s.Tap(core); s.Wait(0.5f); }
            for (int i = 0; i < 4; i++) { s.Tap(core); s.Wait(0.3f); }
            Assert.True(pockle);                                 // five taps
            s.Tap(core);
            s.Wait(0.3f);
            Assert.False(pockle);                                // the sixth
            Assert.Equal(60, PlayerPrefs.GetInt("HEART"));       // 3 hearts, doubled
            Assert.Equal(10, PlayerPrefs.GetInt("GOLD_HEART"));  // gold hearts are not doubled
        }

        [Fact]
        public void AnUnfoundCreatureComesFirstOnItsDecorationElseAFoundOneOnTheGround()
        {
            // A bench is bought and placed. The unfound David must appear seated on it, and the
            // found Haramaki takes the second place that level 2 allows.
            Play.FinishedSave(("LEVEL", 2), ("DICT_FOUND_COUNT", "|Haramaki:1"), ("REST_POCKLE_VALUE", 2), ("TIME_FULL_POCKLE", Past),
                ("PURCHASED_DECORATIONS_VALUE", "|bench:1"), ("PLASED_DECORATIONS_INFO", "bench,0.0,0.0,20.0,0"));
            var s = Play.Enter();
            var names = Play.Pockles.Select(p => p.name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "David", "Haramaki" }, names);
            var david = Play.Pockles.Single(p => p.name == "David");
            Assert.Equal("Pos0", david.transform.parent.name);   // seated on the bench (appearPosNum 0)
            // With David on the bench, the fountain's David object is hidden.
            Assert.False(Play.Get<GameManager>().fountainDavid.activeSelf);
            // The count already equals the level-2 maximum, so LoadPockle adds none.
            Assert.Equal(Play.Pockles.Count, Play.Get<GameManager>().GetMaxPockleValue(2));
            Play.Get<PockleManager>().LoadPockle();              // the park is full at the level's count
            Assert.Equal(2, Play.Pockles.Count);
            Play.NoExceptions();
        }
    

        [Fact]
        public void AFallenPockleIsPutBackOnOpenGround()
        {
            Play.FinishedSave(("LEVEL", 1), ("DICT_FOUND_COUNT", "|Haramaki:1"), ("REST_POCKLE_VALUE", 1), ("TIME_FULL_POCKLE", Past));
            var s = Play.Enter();
            var pockle = Play.Pockles.Single().GetComponent<PockleScript>();
            // Marks the pockle as moving and drops it far below the ground; two frames later it
            // must be back above y -1.
            pockle.isMove = true;
            pockle.transform.position = new Vector3(0, -20, 0);
            s.Frames(2);
            Assert.True(pockle.transform.position.y > -1);
            // Casts 10 units down from 5 above the pockle, hitting the Ground layer only.
            var ground = Physics.RaycastAll(pockle.transform.position + Vector3.up * 5, Vector3.down, 10, 1 << LayerMask.NameToLayer("Ground"));
            Assert.True(pockle.transform.position.y > 5 || ground.Length > 0 && Play.Get<GameManager>().CheckGroundTag(ground[0].collider.gameObject));   // in the air or on open ground
        }
    }
}
