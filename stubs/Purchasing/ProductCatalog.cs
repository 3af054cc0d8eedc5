// Stand-in for Unity IAP's (1.x) product catalogue (UnityEngine.Purchasing), plain: read from the game's Resources/IAPProductCatalog data with System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine.Purchasing
{
    public class Price
    {
        public decimal value;
    }

    public class StoreID
    {
        public string store;
        public string id;
    }

    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
        public List<StoreID> storeIDs = new List<StoreID>();
        public Price googlePrice = new Price();
        public string pricingTemplateID;

        public ICollection<StoreID> allStoreIDs
        {
            get { return storeIDs; }
        }
    }

    public class ProductCatalog
    {
        public List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts
        {
            get { return products; }
        }

        /// <summary>The catalogue the game ships; empty when there is none.</summary>
        public static ProductCatalog LoadDefaultCatalog()
        {
            TextAsset asset = Resources.Load<TextAsset>("IAPProductCatalog");
            if (asset == null)
            {
                return new ProductCatalog();
            }
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
            options.Converters.Add(new JsonStringEnumConverter());
            return JsonSerializer.Deserialize<ProductCatalog>(asset.text, options);
        }
    }
}
