// Stand-in for the in-app billing plugin (Plugin.InAppBilling) and the store behind it. It is a
// store where nothing was ever paid for: it connects, it holds no purchases, and a purchase is
// never completed (the store answers that payment is not allowed here). Only a test's own call
// puts a purchase into it, through StandInStore.Purchases.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase }

    public enum PurchaseState { Purchased, Canceled, Refunded, Pending, PaymentPending }

    public enum PurchaseError
    {
        AppStoreUnavailable, BillingUnavailable, PaymentInvalid, PaymentNotAllowed, UserCancelled,
        ServiceTimeout, ServiceUnavailable, AlreadyOwned, DeveloperError, GeneralError
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
        public bool IsAcknowledged { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString())
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;

        public static StandInStore Current { get; } = new StandInStore();
    }

    public class StandInStore
    {
        /// <summary>What the player owns: empty unless a test adds a purchase.</summary>
        public List<InAppBillingPurchase> Purchases { get; } = new List<InAppBillingPurchase>();

        public Task<bool> ConnectAsync(bool enablePendingPurchases) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            if (Purchases.Any(p => p.ProductId == productId && p.State == PurchaseState.Purchased))
                throw new InAppBillingPurchaseException(PurchaseError.AlreadyOwned);
            throw new InAppBillingPurchaseException(PurchaseError.PaymentNotAllowed);
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(Purchases.ToList());
        }

        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            InAppBillingPurchase purchase = Purchases.FirstOrDefault(p => p.PurchaseToken == purchaseToken);
            if (purchase != null)
                purchase.IsAcknowledged = true;
            return Task.FromResult(purchase != null);
        }

        public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken)
        {
            return Task.FromResult(Purchases.RemoveAll(p => p.ProductId == productId && p.PurchaseToken == purchaseToken) > 0);
        }
    }
}
