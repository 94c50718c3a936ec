/*
 * Tests the remove-ads product against CrossInAppBilling.Current, whose Purchases list each test
 * fills with purchases in chosen states. One test goes through the store's menus, restores a
 * purchase and checks that a new game still has ads off; the other calls IAPManager for each state
 * directly. Both clear the list in finally, so the next test starts with no purchases.
 */
using System.Linq;
using EverCrawl;
using Plugin.InAppBilling;
using Xunit;

namespace Game.Tests
{
    public class StoreTests
    {
        static StandInStore store => CrossInAppBilling.Current;

        /// <summary>
        /// A remove-ads purchase in the given state, with a fixed token.
        /// </summary>
        static InAppBillingPurchase removeAds(PurchaseState state)
        {
            return new InAppBillingPurchase { ProductId = "ec_remove_ads", PurchaseToken = "token", State = state };
        }

        [Fact]
        public void RemoveAdsIsUnpaidUntilAPurchaseIsOwnedThenRestoreTurnsAdsOffForGood()
        {
            try
            {
                using (var s = new Session())
                {
                    s.toMainMenu();
                    // The seventh main menu entry; with no purchase it answers that payment is not
                    // enabled and ads stay on.
                    s.choose(6);
                    Assert.Equal("payment does not seem to\nbe enabled/allowed\nplease try again", s.utils.ui.IAPMessage);
                    Assert.True(AdManager.activeAd);
                    s.tap(90, 160);
                    Assert.Equal("", s.utils.ui.IAPMessage);

                    store.Purchases.Add(removeAds(PurchaseState.Purchased));
                    // Four steps up and OK, then four down and OK, reach the restore entry, as the
                    // message below shows.
                    s.navUp();
                    s.navUp();
                    s.navUp();
                    s.navUp();
                    s.navOk();
                    for (int i = 0; i < 4; i++)
                        s.navDown();
                    s.navOk();
                    Assert.Equal("purchase restored\nthanks!", s.utils.ui.IAPMessage);
                    Assert.False(AdManager.activeAd);
                }
                // A new game with the same save keeps ads off and loads no rewarded ad.
                using (var s = new Session(freshSave: false))
                {
                    Assert.False(AdManager.activeAd);
                    Assert.False(AdManager.isRewardedLoaded());
                }
            }
            finally
            {
                store.Purchases.Clear();
            }
        }

        [Fact]
        public void CheckPurchaseAnswersForEachStateTheStoreHolds()
        {
            try
            {
                // An empty list answers -1.
                Assert.Equal(-1, IAPManager.checkPurchase("ec_remove_ads").Result);

                store.Purchases.Add(removeAds(PurchaseState.Pending));
                // A pending purchase answers -1, stays in the list, and leaves nothing to restore.
                Assert.Equal(-1, IAPManager.checkPurchase("ec_remove_ads").Result);
                Assert.Single(store.Purchases);
                Assert.Equal("no restoreable purchases found", IAPManager.restorePurchases("ec_remove_ads").Result);

                store.Purchases[0].State = PurchaseState.Refunded;
                // A refunded purchase answers -1 and is removed from the list.
                Assert.Equal(-1, IAPManager.checkPurchase("ec_remove_ads").Result);
                Assert.Empty(store.Purchases);

                store.Purchases.Add(removeAds(PurchaseState.Purchased));
                // A bought purchase answers 1 and is acknowledged; buying again then points to
                // restoring.
                Assert.Equal(1, IAPManager.checkPurchase("ec_remove_ads").Result);
                Assert.True(store.Purchases.Single().IsAcknowledged);
                Assert.Equal("seems you already did this\ntry to restore purchase\nfrom settings", IAPManager.MakePurchase("ec_remove_ads").Result);
            }
            finally
            {
                store.Purchases.Clear();
            }
        }
    }
}
