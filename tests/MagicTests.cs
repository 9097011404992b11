/*
 * Exercises the magic canvas: the warp, the time slip, the big-pockle and double-coin boosts, and
 * a ticket through a video, along with ticket costs and refusals. Shop builds a level-4 save with
 * the given ticket count and a due pockle stock, adds any extra keys, enters the park and opens
 * the menu on canvas 2. Buy selects an item button and presses purchase. Tests then read through
 * any story, wait for the effect, and check prefs, the camera, the pockles and the god.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MagicTests
    {
        /// <summary>
        /// The extra keys are written after the defaults in order, so a repeated key such as
        /// REST_POCKLE_VALUE replaces the default's value.
        /// </summary>
        static Host.Session Shop(int tickets, params (string, object)[] more)
        {
            // A rest value of 0 with the full time passed means entering refills the park, so
            // there are pockles to warp to.
            var save = new[] { ("LEVEL", (object)4), ("TICKET", tickets), ("DICT_FOUND_COUNT", "|Haramaki:1"), ("REST_POCKLE_VALUE", 0), ("TIME_FULL_POCKLE", (Play.Now - 100).ToString()) };
            Play.FinishedSave(save.Concat(more).ToArray());
            var s = Play.Enter();
            // Opens the menu, then switches it to canvas 2, which MenuTests checks is canvasMagic.
            s.Execute("call GameManager OpenMenu true");
            s.Execute("call GameManager OpenCanvas 2");
            return s;
        }

        static void Buy(Host.Session s, int item)
        {
            // Item 1 has its own ticket button, while the other items share the MagicItemBtn
            // prefix; for example, item 4 clicks MagicItemBtn4.
            s.Execute(item == 1 ? "click MagicTicketBtn" : "click MagicItemBtn" + item);
            s.Execute("click MagicPurchaseBtn");
        }

        [Fact]
        public void TheWarpTakesATicketAndJumpsToTheFarthestPockleAndFindsIt()
        {
            var s = Shop(2);
            Buy(s, 2);
            // The warp costs one ticket: the 2 given become 1.
            Assert.Equal(1, PlayerPrefs.GetInt("TICKET"));
            Play.Read(s);                                            // the god's line, then the warp
            var far = Play.Get<GameManager>().farPockle;
            // farPockle must be the pockle farthest from the camera parent's position at this
            // moment.
            Assert.Equal(Play.Pockles.OrderBy(p => Vector3.Distance(p.transform.position, Play.Get<MoveManager>().CamParentTrans.position)).Last(), far);
            s.Wait(6);
            var move = Play.Get<MoveManager>();
            // After 6 seconds, the camera watches the pockle's core and the pockle is being
            // touched.
            Assert.Same(far.GetComponent<PockleScript>().core, move.watchObject);
            Assert.True(far.GetComponent<PockleScript>().isTouching);
            // The camera parent ends within 2 units of the pockle.
            Assert.True(Vector3.Distance(move.CamParentTrans.position, far.transform.position) < 2);
            // Index 2 of the challenge array reads 1 after this one warp.
            Assert.Equal(1, PlayerPrefsEx.GetIntArray("ARRAY_CHALLENGE_VALUE")[2]);
            Play.NoExceptions();
        }

        [Fact]
        public void TheTimeSlipMovesTheClockTwelveHoursAndBringsThePockles()
        {
            // Three tickets, with one pockle left and its full time 600 seconds ahead, so no
            // pockles come on entry.
            var s = Shop(3, ("REST_POCKLE_VALUE", 1), ("TIME_FULL_POCKLE", (Play.Now + 600).ToString()));
            var weather = Play.Get<WeatherManager>();
            var before = weather.time;
            Buy(s, 3);
            // The time slip costs all three tickets.
            Assert.Equal(0, PlayerPrefs.GetInt("TICKET"));
            Play.Read(s);
            s.Wait(9);
            // weather.time wraps at 1440, and twelve hours are taken as 720 of its units, with one
            // unit of slack either side; for example, a start of 100 must end between 819 and 821.
            Assert.InRange(weather.time, (before + 719) % 1440, (before + 721) % 1440);
            Assert.Equal(1, PlayerPrefs.GetInt("SKIP_COUNT"));
            // The slip fills the park to 3 pockles and sets the pockle full time to about now.
            Assert.Equal(3, Play.Pockles.Count);
            Assert.InRange(PlayerPrefsEx.GetLong("TIME_FULL_POCKLE"), Play.Now - 2, Play.Now);
            Assert.Equal(DataManager.GodMode.Return, Play.Get<PockleManager>().god.GetComponent<GodScript>().godMode);   // the god goes home
            Play.NoExceptions();
        }

        [Fact]
        public void BigPocklesDoubleHeartsTheVideoTicketAndTheRefusals()
        {
            var s = Shop(2);
            // Item 3 needs 3 tickets, so with 2 it is refused. Because items 4 and 5 later take
            // one each and leave 0, this refusal takes none.
            Buy(s, 3);                                               // 3 tickets: 2 are not enough
            Assert.Equal("チケットが\nたりません", Play.Get<GameManager>().popUpMessageText.text);
            Buy(s, 4);
            // After the purchase, the magic popup shows the big-pockle title and a price of 1.
            Assert.Equal(("でかぽっくるをつかう", "1"), (Play.Get<MagicManager>().popupTitleText.text, Play.Get<MagicManager>().popupPurchaseBtnPriceText.text));
            // Big pockles last 900 seconds from the purchase, and every pockle is scaled to 0.6 on
            // x, compared to 3 decimals.
            Assert.InRange(PlayerPrefsEx.GetLong("TIME_END_BIG_POCKLE") - Play.Now, 899, 900);
            Assert.All(Play.Pockles, p => Assert.Equal(0.6f, p.transform.localScale.x, 3));
            Buy(s, 5);
            // Double coin lasts 300 seconds.
            Assert.InRange(PlayerPrefsEx.GetLong("TIME_END_DOUBLE_COIN") - Play.Now, 299, 300);
            Assert.Equal(0, PlayerPrefs.GetInt("TICKET"));           // a ticket each
            // Reopens the menu after the boosts; the half-second wait lets it open.
            s.Execute("call GameManager OpenMenu true");
            s.Wait(0.5f);
            Buy(s, 4);                                               // none left
            Assert.Equal("チケットが\nたりません", Play.Get<GameManager>().popUpMessageText.text);
            // The ticket button plays a video; after 4 seconds, Collect picks up the ticket that
            // flies in.
            Buy(s, 1);                                               // a ticket for a video
            s.Wait(4);
            Play.Collect(s);
            Assert.Equal(1, PlayerPrefs.GetInt("TICKET"));
            // Getting a ticket this way locks the button for 900 seconds, so it is not
            // interactable when the canvas is reopened.
            Assert.InRange(PlayerPrefsEx.GetLong("TIME_END_TICKET_LOCK") - Play.Now, 899, 900);
            s.Execute("call GameManager OpenMenu true");
            s.Execute("call GameManager OpenCanvas 2");
            Assert.False(Play.Get<MagicManager>().magicTicketBtn.interactable);

            // Copies the list to an array before destroying, so the loop does not walk the live
            // list while the pockles go.
            foreach (var p in Play.Pockles.ToArray()) Object.DestroyImmediate(p);
            Buy(s, 2);                                               // no pockle to warp to
            Assert.Equal("おじぽっくるが\n出現していません", Play.Get<GameManager>().popUpMessageText.text);
        }

        [Fact]
        public void AnOwnedWarpIsFree()
        {
            // No tickets, but the warp is owned: buying it still works and takes nothing.
            var s = Shop(0, ("IS_PURCHASED_OJIWARP", 1));
            Buy(s, 2);
            Play.Read(s);
            s.Wait(6);
            Assert.Equal(0, PlayerPrefs.GetInt("TICKET"));
            Assert.NotNull(Play.Get<MoveManager>().watchObject);
        }
    }
}
