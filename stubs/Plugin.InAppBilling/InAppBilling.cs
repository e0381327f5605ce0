// Stand-in for Plugin.InAppBilling (the store's billing): it answers unpaid. It connects, lists only the
// purchases a test added, and a purchase does not go through.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Unknown,
        Purchased
    }

    public class InAppBillingPurchase
    {
        public PurchaseState State { get; set; }

        public string PurchaseToken { get; set; }

        public string ProductId { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(string message) : base(message)
        {
        }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new UnpaidInAppBilling();
    }

    public class UnpaidInAppBilling : IInAppBilling
    {
        private readonly List<InAppBillingPurchase> _purchases = new List<InAppBillingPurchase>();

        /// <summary>For tests only: a purchase that GetPurchasesAsync lists from now on, for either item type.</summary>
        public void AddPurchase(InAppBillingPurchase purchase)
        {
            lock (_purchases)
            {
                _purchases.Add(purchase);
            }
        }

        /// <summary>For tests only: the purchases a test added are gone again.</summary>
        public void ClearPurchases()
        {
            lock (_purchases)
            {
                _purchases.Clear();
            }
        }

        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (_purchases)
            {
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(_purchases.ToList());
            }
        }

        /// <summary>Writes out what was asked for; the purchase does not go through (null).</summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            Console.WriteLine($"billing: purchase {productId} ({itemType}) asked, not paid");
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        /// <summary>True for the token of a purchase a test added.</summary>
        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            lock (_purchases)
            {
                return Task.FromResult(_purchases.Any(p => p.PurchaseToken == purchaseToken));
            }
        }
    }
}
