/*
 * Covers the in-app shop: the one-time question before it opens, purchases refused when the store
 * does not approve them, and approved purchases that grant each product. StandInStore's approval
 * is switched on inside a try and back off in finally, so other tests keep the refusing default.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        [Fact]
        public void TheShopAsksOnceAndAPurchaseIsRefusedUnpaid()
        {
            Play.FinishedSave(("TIME_FULL_POCKLE", (Play.Now + 600).ToString()));
            var s = Play.Enter();
            var game = Play.Get<GameManager>();
            Assert.EndsWith("¥120", Play.Get<InAppPurchase>().priceTexts[0].text.Trim());   // prices filled at initialisation
            s.Execute("click MenuButton");
            s.Wait(0.5f);
            // The first time, tab 6 shows a yes/no choice; answering yes saves the permission and
            // opens the shop.
            s.Execute("click MenuTab6");
            Assert.True(game.popupChoice.activeSelf);
            s.Execute("click ChoiceYes");
            Assert.True(PlayerPrefsEx.GetBool("IS_ALLOWED_OPEN_SHOP"));
            Assert.True(game.canvasShop.activeSelf);
            s.Execute("call GameManager OpenMenu false");
            s.Wait(0.5f);
            s.Execute("click MenuButton");
            s.Wait(0.5f);
            s.Execute("click MenuTab6");                                                  // asked once only
            Assert.True(game.canvasShop.activeSelf);

            // Neither product is paid for, so nothing is granted and the cancel message is shown.
            s.Execute("click Product0");
            s.Execute("click Product3");
            s.Wait(0.5f);
            Assert.False(PlayerPrefsEx.GetBool("IS_PURCHASED_OJIWARP"));
            Assert.Equal(0, PlayerPrefs.GetInt("TICKET"));
            Assert.Equal("購入をキャンセルしました", game.popUpMessageText.text);
        }

        [Fact]
        public void APaidPurchaseGrantsItsProductOnce()
        {
            Play.FinishedSave(("TIME_FULL_POCKLE", (Play.Now + 600).ToString()));
            var s = Play.Enter();
            StandInStore.SetPurchaseApproved(true);
            try
            {
                s.Execute("call InAppPurchase PurchaseOjiwarp");
                s.Wait(0.5f);
                Assert.True(PlayerPrefsEx.GetBool("IS_PURCHASED_OJIWARP"));
                // Once the warp is owned, its buy button is disabled.
                Assert.False(Play.Get<InAppPurchase>().purchaseBtns[0].interactable);
                s.Execute("call InAppPurchase PurchaseRemoveAds");
                s.Wait(0.5f);
                Assert.True(PlayerPrefsEx.GetBool("IS_PURCHASED_REMOVE_ADS"));
                s.Execute("call InAppPurchase PurchaseTicket 3");                        // 110 tickets: 50 fly in, 60 at once
                s.Wait(0.5f);
                Assert.Equal(110, PlayerPrefs.GetInt("TICKET"));
                // Bought tickets are also added to TICKET_PURCHASED.
                Assert.Equal(110, PlayerPrefs.GetInt("TICKET_PURCHASED"));
                s.Execute("call InAppPurchase PurchaseGoldHeart 1");                     // 200 points
                s.Wait(0.5f);
                Assert.Equal(200, PlayerPrefs.GetInt("GOLD_HEART"));
                Assert.Equal(200, PlayerPrefs.GetInt("GOLD_HEART_PURCHASED"));          // recorded in the same points
                Play.Collect(s);
                // Spending 30 gold hearts lowers the purchased record from 200 to 170.
                Play.Get<GameManager>().RemoveGoldHeart(30);
                Assert.Equal(170, PlayerPrefs.GetInt("GOLD_HEART_PURCHASED"));
            }
            finally { StandInStore.SetPurchaseApproved(false); }
            Play.NoExceptions();
        }
    }
}
