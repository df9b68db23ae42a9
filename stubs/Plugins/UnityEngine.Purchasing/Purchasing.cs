// Stand-in of Unity In-App Purchasing (a billing service). The store lists the products it is
// configured with and answers unpaid: no product is owned, and every purchase fails with
// PaymentDeclined (ProductUnavailable for an id it does not list). Only a test may let a purchase
// through, with StandInStore.AllowNextPurchase; nothing in the game calls it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    /// <summary>Store-specific ids of a product, as store name to id.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                storeIds[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return storeIds.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    /// <summary>What the store tells of a product; this store has no prices, so the price text is
    /// empty.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (var definition in definitions)
            {
                products[definition.id] = new Product(definition);
            }
        }

        internal int Count => products.Count;

        /// <summary>The product with this id, or null when the store does not list it.</summary>
        public Product WithID(string id)
        {
            return id != null && products.TryGetValue(id, out var product) ? product : null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct)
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
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule
    {
        /// <summary>Held only: this stand-in never grants a purchase on its own, fake store or
        /// not.</summary>
        public bool useFakeStoreAlways;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        private readonly StandardPurchasingModule module;

        private ConfigurationBuilder(StandardPurchasingModule module)
        {
            this.module = module;
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder(module);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers at once: OnInitialized with a store that lists the configured products,
        /// or OnInitializeFailed when none is configured.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, new ProductCollection(builder.Products));
            if (store.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store behind UnityPurchasing: every purchase fails unless a test allowed it.</summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        private static readonly object Sync = new object();
        private static readonly List<string> allowedPurchases = new List<string>();

        private readonly IStoreListener listener;

        public ProductCollection products { get; }

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        /// <summary>Stand-in only, for tests: the next purchase of this product succeeds. Each call
        /// allows one purchase.</summary>
        public static void AllowNextPurchase(string productId)
        {
            lock (Sync)
            {
                allowedPurchases.Add(productId);
            }
        }

        /// <summary>Stand-in only, for tests: withdraws every purchase allowed and not made.</summary>
        public static void ClearAllowedPurchases()
        {
            lock (Sync)
            {
                allowedPurchases.Clear();
            }
        }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            if (product == null)
            {
                listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                return;
            }

            bool allowed;
            lock (Sync)
            {
                allowed = allowedPurchases.Remove(productId);
            }

            if (!allowed)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
