/*
 * Wraps the in-app billing plugin for a single purchase and for a subscription check whose result
 * is kept in a shared static flag. Each method connects, does its work and disconnects in a
 * finally block, so the connection is closed on every path, including exceptions. Failures are
 * reported as false or, for the check, by leaving the flag as it was.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Xamarin.Forms;

namespace ZalvoTec.Helpers
{
    public static class BillingHelper
    {
        /// <summary>
        /// Set by CheckIfItemPurchased and read elsewhere as the subscription state. It keeps its
        /// last value when the check throws or runs on a platform other than Android.
        /// </summary>
        public static bool IsSubscriptionExist { get; set; }

        public static async Task<bool> PurchaseItem(string productId, ItemType itemType)
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync();
                if (!connected)
                {
                    return false;
                }

                var purchase = await billing.PurchaseAsync(productId, itemType);
                if (purchase == null)
                {
                    return false;
                }

                // Only a Purchased result on Android is acknowledged and reported as true; any
                // other state or platform falls through to the final false.
                if (purchase.State == Plugin.InAppBilling.PurchaseState.Purchased && Device.RuntimePlatform == Device.Android)
                {
                    await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                    return true;
                }
            }
            catch (InAppBillingPurchaseException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return false;
        }

        public static async Task CheckIfItemPurchased()
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync();
                if (!connected)
                    IsSubscriptionExist = false;

                var purchases = (await billing.GetPurchasesAsync(ItemType.Subscription)).ToList();
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (purchases != null)
                    {
                        // Null entries and states other than Purchased are ignored, so one
                        // purchased subscription is enough to set the flag to true.
                        var active = purchases.Count(p => p != null && p.State == Plugin.InAppBilling.PurchaseState.Purchased);
                        if (active == 0)
                            IsSubscriptionExist = false;
                        else
                            IsSubscriptionExist = true;
                    }
                    else
                        IsSubscriptionExist = false;
                }
            }
            catch (InAppBillingPurchaseException)
            {
            }
            catch (Exception )
            {
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }
    }
}
