/*
 * Exercises decoration buying and placement through scene clicks. A bench is bought with hearts,
 * placed, saved, restored in a new session and deleted. Purchases are refused for too few hearts
 * or a level lock, and a preview over a placed bench is blocked. Pockles are seated on a seesaw
 * and a hammock. Purchases are stored as "|name:count" in PURCHASED_DECORATIONS_VALUE and
 * placements as comma lines in PLASED_DECORATIONS_INFO, so several tests seed those keys directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DecorationTests
    {
        static string Future => (Play.Now + 600).ToString();

        [Fact]
        public void ABenchBoughtWithHeartsIsPlacedSavedRestoredAndRemoved()
        {
            // Level 2 with 300 hearts: buying the 200-heart bench leaves 100.
            Play.FinishedSave(("LEVEL", 2), ("HEART", 300), ("TIME_FULL_POCKLE", Future));
            var s = Play.Enter();
            var deco = Play.Get<DecorationManager>();
            s.Execute("call GameManager OpenCanvas 3");
            s.Execute("click bench");
            Assert.True(Play.Get<GameManager>().popupDecorationShop.activeSelf);
            s.Execute("click PurchaseBtn");
            Assert.Equal(100, PlayerPrefs.GetInt("HEART"));
            Assert.Equal("|bench:1", PlayerPrefs.GetString("PURCHASED_DECORATIONS_VALUE"));
            Assert.Equal("bench", deco.buildObj.name);
            s.Execute("call DecorationManager Rotate true");
            s.Execute("click BtnComplete");
            s.Wait(1.5f);
            Assert.Single(deco.dictPlacedObj["bench"]);
            var saved = PlayerPrefs.GetString("PLASED_DECORATIONS_INFO");
            // The saved line is the name, three coordinates with one decimal each, and an integer.
            Assert.Matches(@"^bench,-?\d+\.\d,-?\d+\.\d,-?\d+\.\d,\d+$", saved);
            s.Execute("quit");

            // A new Play.Enter with no new save shows the bench is rebuilt from the stored line.
            s = Play.Enter();
            deco = Play.Get<DecorationManager>();
            var bench = deco.dictPlacedObj["bench"].Single();
            var data = saved.Split(',');
            // z is parsed with the invariant culture because the line uses a dot decimal, and it
            // is compared to one decimal place.
            Assert.Equal(float.Parse(data[3], System.Globalization.CultureInfo.InvariantCulture), bench.transform.position.z, 1);
            s.Execute("call GameManager OpenCanvas 3");
            s.Execute("click DeleteModeBtn");
            // In delete mode, the bench is tapped once a second, up to 10 times, until Unity
            // reports it destroyed.
            for (int i = 0; i < 10 && bench; i++) { s.Tap(bench); s.Wait(1); }
            Assert.False(bench);
            Assert.Equal("", PlayerPrefs.GetString("PLASED_DECORATIONS_INFO"));
            Assert.False(deco.dictPlacedObj.ContainsKey("bench"));
            Play.NoExceptions();
        }

        [Fact]
        public void PricesPaymentTypesAndTheLevelLock()
        {
            Play.FinishedSave(("LEVEL", 2), ("HEART", 150), ("GOLD_HEART", 20), ("TIME_FULL_POCKLE", Future));
            var s = Play.Enter();
            var deco = Play.Get<DecorationManager>();
            s.Execute("call GameManager OpenCanvas 3");
            s.Execute("click bench");                                              // 200 hearts: too few
            s.Execute("click PurchaseBtn");
            Assert.Equal(150, PlayerPrefs.GetInt("HEART"));
            // The refusal shows its popup title and creates no build object.
            Assert.Equal("ハート不足", Play.Get<GameManager>().popUpMessageTitle.text);
            Assert.Null(deco.buildObj);
            // decoBtnList[8] is the trashboxcan button; clicking it while locked opens no shop
            // popup.
            Assert.False(deco.decoBtnList[8].GetComponent<DecoBtnInfo>().isUnlocked);  // trashboxcan needs level 3
            s.Execute("click trashboxcan");
            Assert.False(Play.Get<GameManager>().popupDecorationShop.activeSelf);
            s.Execute("click balloonred");                                         // level 2, 300 hearts: too few
            s.Execute("click PurchaseBtn");
            Assert.Null(deco.buildObj);
            Play.NoExceptions();
        }

        [Fact]
        public void APreviewOverAnotherDecorationTurnsRedAndCannotBeCompleted()
        {
            // Two benches are already in stock, so neither placement needs hearts, and this save
            // sets none.
            Play.FinishedSave(("LEVEL", 2), ("TIME_FULL_POCKLE", Future), ("PURCHASED_DECORATIONS_VALUE", "|bench:2"));
            var s = Play.Enter();
            var deco = Play.Get<DecorationManager>();
            s.Execute("call GameManager OpenCanvas 3");
            s.Execute("click bench");                                                // from stock: placed at once
            s.Execute("click BtnComplete");
            s.Wait(1.5f);
            s.Execute("call GameManager OpenCanvas 3");
            s.Execute("click bench");                                                // the same spot
            s.Wait(0.5f);
            // The overlap shows three ways: ishit is set, BtnComplete is not interactable, and the
            // preview's Model wears exceptionMat.
            Assert.True(deco.buildObj.GetComponent<DecoObjInfo>().ishit);
            Assert.False(deco.btnComplete.interactable);
            Assert.Same(deco.exceptionMat, deco.buildObj.transform.Find("Model").GetComponent<Renderer>().sharedMaterials[0]);
            deco.buildObj.transform.position += new Vector3(10, 0, 0);              // moved clear of it
            // SetCancel must discard the preview even after it was moved clear, leaving one placed
            // bench.
            deco.SetCancel();
            s.Wait(1);
            Assert.Null(deco.buildObj);
            Assert.Single(deco.dictPlacedObj["bench"]);
        }

        [Fact]
        public void APockleAppearsOnARideAndRidesIt()
        {
            // Only Haramaki is found, REST_POCKLE_VALUE is 0, and a seesaw is already placed at z
            // = 20.
            Play.FinishedSave(("LEVEL", 4), ("DICT_FOUND_COUNT", "|Haramaki:1"), ("REST_POCKLE_VALUE", 0), ("TIME_FULL_POCKLE", Future),
                ("PURCHASED_DECORATIONS_VALUE", "|seesaw:1"), ("PLASED_DECORATIONS_INFO", "seesaw,0.0,0.0,20.0,0"));
            var s = Play.Enter();
            // LoadPockle is called directly, and exactly one pockle must result.
            Play.Get<PockleManager>().LoadPockle();
            var rider = Play.Pockles.Single();
            Assert.Equal("Seesaw", rider.name);                                   // the unfound one that needs a seesaw
            // The rider sits two levels below the seat transform that swings.
            var seat = rider.transform.parent.parent;
            s.Frame();
            var target = Mathf.Sin(Time.time * 1.5f) * 12f;
            // The target is sin(1.5t) × 12 degrees. In the first frame the seat may reach only
            // half of it plus 0.05; for example, a target of 6 allows 3.05.
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(0, seat.localEulerAngles.z)) <= Mathf.Abs(target) * 0.5f + 0.05f);   // the swing grows in
            s.Wait(20);
            // After 20 seconds, 60 frames of signed angles are sampled, and a spread above 2
            // degrees shows movement.
            var angles = Enumerable.Range(0, 60).Select(_ => { s.Frame(); return Mathf.DeltaAngle(0, seat.localEulerAngles.z); }).ToArray();
            Assert.True(angles.Max() - angles.Min() > 2);                            // and it rocks
            Play.NoExceptions();

            Play.FinishedSave(("LEVEL", 5), ("DICT_FOUND_COUNT", "|Haramaki:1"), ("REST_POCKLE_VALUE", 0), ("TIME_FULL_POCKLE", Future),
                ("PURCHASED_DECORATIONS_VALUE", "|hammock:1"), ("PLASED_DECORATIONS_INFO", "hammock,0.0,0.0,20.0,0"));
            s = Play.Enter();
            var hammock = Play.Get<DecorationManager>().decorationBox.transform.Find("hammock").Find("Seat");
            // The seat is set to its rest before the pockle loads; the Same check then shows the
            // pockle is seated on this Seat.
            hammock.localEulerAngles = new Vector3(-90, 0, 0);                       // the hammock's seat rests upright at -90
            Play.Get<PockleManager>().LoadPockle();
            Assert.Same(hammock, Play.Pockles.Single().transform.parent.parent);
            s.Wait(20);
            // In each of 60 frames after 20 seconds, x must stay within 21 degrees of −90.
            Assert.All(Enumerable.Range(0, 60).Select(_ => { s.Frame(); return Mathf.DeltaAngle(-90, hammock.localEulerAngles.x); }), a => Assert.InRange(a, -21f, 21f));   // it swings about its rest
        }
    }
}
