// Stand-in for Unity IAP's (1.x) store (UnityEngine.Purchasing), plain: initializes with the configured products; every purchase is answered unpaid, unless a test approves it.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    /// <summary>In the order of the game's IAPManager.IAPPurchaseFailureReason, which it is cast to.</summary>
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition, bool availableToPurchase)
        {
            this.definition = definition;
            this.availableToPurchase = availableToPurchase;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            foreach (Product product in all)
            {
                // This also matches the store-specific id, whereas Unity's WithID looks up the
                // product id only.
                if (product.definition.id == id || product.definition.storeSpecificId == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    /// <summary>The store the game talks to. It never takes a payment by itself.</summary>
    public class StoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener listener;
        private int lastTransaction;

        public ProductCollection products { get; private set; }

        internal StoreController(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            List<Product> all = new List<Product>();
            foreach (ProductDefinition definition in definitions)
            {
                // Every product is marked available because no store is asked; in Unity,
                // availability follows the store's reply.
                all.Add(new Product(definition, true));
            }
            products = new ProductCollection(all.ToArray());
        }

        public void InitiatePurchase(Product product)
        {
            bool known = product != null && product.availableToPurchase && products.WithID(product.definition.id) == product;
            // Known products fail as PaymentDeclined and others as ProductUnavailable, where Unity
            // would start the store's purchase flow.
            listener.OnPurchaseFailed(product, known ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable);
        }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            InitiatePurchase(product ?? new Product(new ProductDefinition(productId, productId, ProductType.Consumable), false));
        }

        /// <summary>Stand-in extra, for a test's own call only: the store takes the payment and hands the purchase to the listener.</summary>
        public PurchaseProcessingResult ApprovePurchase(string productId)
        {
            Product product = products.WithID(productId);
            lastTransaction++;
            // Transaction ids count from 1 per controller, so the first approval is transaction-1.
            product.transactionID = "transaction-" + lastTransaction;
            return listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            // The listener hears back before Initialize returns, while Unity answers later, once
            // the store replies.
            StoreController controller = new StoreController(listener, builder.products);
            listener.OnInitialized(controller, controller);
        }
    }
}
