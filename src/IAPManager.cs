/*
 * Runs one-shot in-app purchase operations against the store through the CrossInAppBilling plugin
 * and turns each outcome into either a short message for the player or an ownership code. Each
 * method follows the same sequence: check platform support, connect, do one store call, map the
 * result or exception, and disconnect in a finally block. No state is kept between calls. The
 * connection is opened and closed inside every call, so callers need no setup or teardown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;

namespace EverCrawl
{
    public static class IAPManager
    {
        /// <summary>
        /// Returns a player-facing message, and "\n" marks the line breaks. A non-purchase
        /// exception gives "error code 1", while a completed call in an unexpected state gives
        /// "error code 0", so the two codes tell these failure paths apart.
        /// </summary>
        public async static Task<string> MakePurchase(string productID)
        {
            if (!CrossInAppBilling.IsSupported)
                return "billing seems to be unsupported\nplease try again later";

            var billing = CrossInAppBilling.Current;

            try
            {
                // Returns a message when the connection fails. The finally block still runs
                // DisconnectAsync on this path, and on every other exit after this point.
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return "could not connect to service\nplease try again later";
                }

                //try purchase 
                var purchase = await billing.PurchaseAsync(productID, ItemType.InAppPurchase);

                // A null result is treated as a user cancellation, not as an error.
                if (purchase == null)
                {
                    return "purchase cancelled";
                }
                else if (purchase.State == PurchaseState.Purchased)
                {
                    // Only a purchase in the Purchased state is acknowledged. Pending purchases
                    // are left unacknowledged here, and checkPurchase acknowledges them later once
                    // they complete.
                    await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                    return "purchase successful!";
                }
                else if (purchase.State == PurchaseState.Pending || purchase.State == PurchaseState.PaymentPending)
                {
                    return "purchase pending\nads will be removed once complete";
                }
                // Reached for any state other than Purchased, Pending or PaymentPending.
                return "purchase failed\nerror code 0";
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                string toastMessage = "";
                // PurchaseError values not listed below leave toastMessage empty, and the check
                // after the switch turns that into "purchase incomplete".
                switch (purchaseEx.PurchaseError)
                {
                    case PurchaseError.AppStoreUnavailable:
                        toastMessage = "could not connect to service\nplease try again later";
                        break;
                    case PurchaseError.BillingUnavailable:
                        toastMessage = "billing seems to be unavailable\nplease try again later";
                        break;
                    case PurchaseError.PaymentInvalid:
                        toastMessage = "payment seems to be invalid\nplease try again";
                        break;
                    case PurchaseError.PaymentNotAllowed:
                        toastMessage = "payment does not seem to\nbe enabled/allowed\nplease try again";
                        break;
                    case PurchaseError.UserCancelled:
                        toastMessage = "purchase cancelled";
                        break;
                    case PurchaseError.ServiceTimeout:
                        toastMessage = "service has timed out\n please try again later";
                        break;
                    case PurchaseError.ServiceUnavailable:
                        toastMessage = "could not connect to service\nplease try again later";
                        break;
                    case PurchaseError.AlreadyOwned:
                        toastMessage = "seems you already did this\ntry to restore purchase\nfrom settings";
                        break;
                    case PurchaseError.DeveloperError:
                        toastMessage = "something is wrong\nplease contact developer";
                        break;
                    case PurchaseError.GeneralError:
                        toastMessage = "purchase unsuccessful";
                        break;
                }
                if (string.IsNullOrWhiteSpace(toastMessage))
                    return "purchase incomplete";
                else
                    return toastMessage;
            }
            catch (Exception ex)
            {
                return "purchase failed\nerror code 1";
            }
            finally
            {
                // An exception thrown by DisconnectAsync is not caught by the catch blocks above,
                // so it reaches the caller.
                await billing.DisconnectAsync();
            }
        }
        /// <summary>
        /// Reports by message only whether the store lists productId as Purchased. It does not
        /// change any app state itself.
        /// </summary>
        public async static Task<string> restorePurchases(string productId)
        {
            if (!CrossInAppBilling.IsSupported)
                return "billing seems to be unsupported\nplease try again later";

            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return "could not connect to service\nplease try again later";
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

                // Only the first store entry with a matching ProductId is checked. A matching
                // entry in any state other than Purchased gives the same message as having no
                // entry at all.
                if (purchases != null && purchases.Any(p => p.ProductId == productId)){ 
                    if (purchases.First(p => p.ProductId == productId).State == PurchaseState.Purchased)
                        return "purchase restored\nthanks!";
                    else
                        return "no restoreable purchases found";
                }
                return "no restoreable purchases found";
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // Any billing exception gives code 0 and any other exception gives code 1, with no
                // detail about which error it was.
                return "unable to restore\nerror code 0";
            }
            catch (Exception ex)
            {
                return "unable to restore\nerror code 1";
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Returns a three-way result: 1 means owned, -1 means the store says not owned, and 0
        /// means ownership could not be determined (billing unsupported, no connection, or an
        /// exception). Callers can treat 0 as "keep the last known state" rather than as not owned.
        /// </summary>
        public async static Task<int> checkPurchase(string productId)
        {
            if (!CrossInAppBilling.IsSupported)
                return 0;

            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return 0;
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

                if (purchases != null && purchases.Any(p => p.ProductId == productId))
                {
                    InAppBillingPurchase purchased = purchases.First(p => p.ProductId == productId);
                    if (purchased.State == PurchaseState.Purchased)
                    {
                        // Acknowledges an owned purchase left unacknowledged, for example one
                        // completed after MakePurchase reported it as pending, before reporting it
                        // as owned.
                        if (!purchased.IsAcknowledged)
                            await billing.AcknowledgePurchaseAsync(purchased.PurchaseToken);
                        return 1;
                    }
                    if(purchased.State == PurchaseState.Canceled || purchased.State == PurchaseState.Refunded)
                    {
                        // Canceled or refunded entries are consumed by product id and token before
                        // -1 is returned. If ConsumePurchaseAsync throws, the catch returns 0
                        // instead of -1.
                        await billing.ConsumePurchaseAsync(purchased.ProductId, purchased.PurchaseToken);
                        return -1;
                    }
                    // Other states, such as Pending, count as not owned for now.
                    return -1;
                }
                return -1;
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                return 0;
            }
            catch (Exception ex)
            {
                return 0;
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }
    }
}
