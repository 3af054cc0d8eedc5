// Stand-in for Unity IAP's (1.x) configuration (UnityEngine.Purchasing): the products a store is asked to sell, plain.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    /// <summary>A product's id in each store: store name to id.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                ids[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The store of this device (the game's build targets Google Play).</summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        /// <summary>
        /// The store name is fixed, whereas Unity's module picks the store from the platform the
        /// game runs on.
        /// </summary>
        public string storeName = "GooglePlay";

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        public readonly List<ProductDefinition> products = new List<ProductDefinition>();
        private readonly string storeName;

        private ConfigurationBuilder(string storeName)
        {
            this.storeName = storeName;
        }

        /// <summary>
        /// Only the first module is read, and only for its store name; the rest are ignored, while
        /// Unity's builder configures purchasing with all the modules given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            StandardPurchasingModule module = first as StandardPurchasingModule;
            return new ConfigurationBuilder(module != null ? module.storeName : null);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }

        /// <summary>The store-specific id is the one listed for this store, else the product id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeSpecificId = id;
            foreach (KeyValuePair<string, string> pair in storeIDs)
            {
                if (pair.Key == storeName)
                {
                    storeSpecificId = pair.Value;
                }
            }
            products.Add(new ProductDefinition(id, storeSpecificId, type));
            return this;
        }
    }
}
