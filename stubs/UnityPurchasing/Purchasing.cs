// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service. No store can be reached
// from here: the store knows only the products the game initialises it with (their ids and the
// prices from the game's own catalogue) and answers every purchase as failed, unpaid. Only a
// test's own call, UnityPurchasing.SucceedNextPurchase(), lets the next purchase go through.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id;
    }

    public class ProductMetadata
    {
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition = new ProductDefinition();
        public ProductMetadata metadata = new ProductMetadata();
    }

    public class ProductCollection
    {
        private readonly List<Product> all;

        internal ProductCollection(List<Product> all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    /// <summary>The game's side of the store: told when the store is ready and how each purchase ends.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public static class UnityPurchasing
    {
        private static bool succeedNextPurchase;

        /// <summary>Opens the store with the given products; it is ready at once.</summary>
        public static void Initialize(IStoreListener listener, List<Product> products)
        {
            listener.OnInitialized(new Store(listener, new ProductCollection(products)));
        }

        /// <summary>Stand-in only, for tests: the next purchase is paid.</summary>
        public static void SucceedNextPurchase()
        {
            succeedNextPurchase = true;
        }

        private class Store : IStoreController
        {
            private readonly IStoreListener listener;
            public ProductCollection products { get; private set; }

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (!succeedNextPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                succeedNextPurchase = false;
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
        }
    }
}
