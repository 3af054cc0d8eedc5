/*
 * Drives Unity IAP. Start builds a purchasing configuration from the default product catalog and
 * calls UnityPurchasing.Initialize with this object as the store listener. The store callbacks
 * keep the controller and extension provider in static fields, and their presence is what
 * initialized checks. The callbacks also turn store results into this class's own IAPProduct and
 * reason types for static delegate subscribers. BuyProduct starts a purchase. ProcessPurchase then
 * checks the purchased id against the catalog and returns Complete whether or not the id matched.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

public class IAPManager : MonoBehaviour, IStoreListener
{
	public delegate void OnIAPInitializeSucceedEvent();
	public delegate void OnIAPInitializeFailedEvent(IAPInitializationFailureReason reason);
	public delegate void OnIAPProcessPurchaseSucceedEvent(IAPProduct product);
	public delegate void OnIAPProcessPurchaseFailedEvent(IAPProduct product, IAPPurchaseFailureReason reason);

	public static OnIAPInitializeSucceedEvent onIAPInitializeSucceed = null;
	public static OnIAPInitializeFailedEvent onIAPInitializeFailed;
	public static OnIAPProcessPurchaseSucceedEvent onIAPProcessPurchaseSucceed;
	public static OnIAPProcessPurchaseFailedEvent onIAPProcessPurchaseFailed;

	/// <summary>
	/// OnInitializeFailed casts Unity's reason into this enum by numeric value, so the order of
	/// members decides the mapping.
	/// </summary>
	public enum IAPInitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	/// <summary>
	/// OnPurchaseFailed casts Unity's reason by value in the same way. The values 254 and 255 are
	/// raised only by BuyProduct and ProcessPurchase in this class.
	/// </summary>
	public enum IAPPurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		Unknown,
		IAPNotInitialized = 254,
		UnknownedProduct = 255
	}

	/// <summary>
	/// Product types are cast by value as well; Unknown marks an id the store did not return.
	/// </summary>
	public enum IAPProductType
	{
		Consumable,
		NonConsumable,
		Subscription,
		Unknown = 255
	}

	[Serializable]
	public class IAPProduct
	{
		public string id = string.Empty;
		public IAPProductType type;
		public string priceTemplateId;
		public float price;
		public string transactionId;
	}

	/// <summary>
	/// These static fields are shared by every IAPManager, so once one instance has initialized the
	/// store, the others skip InitializeIAP in Start.
	/// </summary>
	public static ProductCatalog productCatalog;

	public static IStoreController storeController;
	public static IExtensionProvider storeExtensionProvider;

	protected virtual void Start()
	{
		if (!initialized)
		{
			InitializeIAP();
		}
	}

	protected virtual void InitializeIAP()
	{
		productCatalog = ProductCatalog.LoadDefaultCatalog();

		StandardPurchasingModule module = StandardPurchasingModule.Instance();
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

		foreach (ProductCatalogItem item in productCatalog.allProducts)
		{
			// When the catalog lists store-specific ids, they are registered with their store
			// names; otherwise the catalog id is used on every store.
			if (item.allStoreIDs.Count > 0)
			{
				IDs ids = new IDs();
				foreach (StoreID storeID in item.allStoreIDs)
				{
					ids.Add(storeID.id, storeID.store);
				}
				builder.AddProduct(item.id, item.type, ids);
			}
			else
			{
				builder.AddProduct(item.id, item.type);
			}
		}

		UnityPurchasing.Initialize(this, builder);
	}

	protected bool initialized
	{
		get
		{
			return (storeController != null && storeExtensionProvider != null);
		}
	}

	/// <summary>
	/// The outcome of a started purchase arrives later, through ProcessPurchase or
	/// OnPurchaseFailed. The failure paths here report IAPNotInitialized before the store is ready,
	/// and ProductUnavailable for an unknown id or a product that isn't available to purchase.
	/// </summary>
	public virtual void BuyProduct(string productId)
	{
		if (initialized)
		{
			Product product = storeController.products.WithID(productId);

			if (product != null && product.availableToPurchase)
			{
				storeController.InitiatePurchase(product);
			}
			else
			{
				if (onIAPProcessPurchaseFailed != null)
				{
					if (product != null)
					{
						onIAPProcessPurchaseFailed(new IAPProduct
						{
							id = product.definition.id,
							type = (IAPProductType)product.definition.type
						}, IAPPurchaseFailureReason.ProductUnavailable);
					}
					else
					{
						onIAPProcessPurchaseFailed(new IAPProduct
						{
							id = productId,
							type = IAPProductType.Unknown
						}, IAPPurchaseFailureReason.ProductUnavailable);
					}
				}
			}
		}
		else
		{
			if (onIAPProcessPurchaseFailed != null)
			{
				onIAPProcessPurchaseFailed(new IAPProduct
				{
					id = productId,
					type = IAPProductType.Unknown
				}, IAPPurchaseFailureReason.IAPNotInitialized);
			}
		}
	}

	/// <summary>
	/// Checks only the catalog, not the store, and needs productCatalog, which InitializeIAP loads.
	/// </summary>
	public virtual bool HasProduct(string productId)
	{
		foreach (ProductCatalogItem item in productCatalog.allProducts)
		{
			if (item.id == productId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null until OnInitialized has stored the controller.
	/// </summary>
	public virtual Product GetProduct(string productId)
	{
		if (storeController != null)
		{
			return storeController.products.WithID(productId);
		}
		return null;
	}

	public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		storeExtensionProvider = extensions;

		if (onIAPInitializeSucceed != null)
		{
			onIAPInitializeSucceed();
		}
	}

	public virtual void OnInitializeFailed(InitializationFailureReason error)
	{
		if (onIAPInitializeFailed != null)
		{
			onIAPInitializeFailed((IAPInitializationFailureReason)error);
		}
	}

	/// <summary>
	/// Ids are compared ordinally and the first catalog match is reported, with its price taken
	/// from the catalog's Google price. Returning Complete in both the matched and unmatched cases
	/// tells Unity IAP the transaction is finished, so it is not delivered again.
	/// </summary>
	public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		bool validPurchase = false;
		foreach (ProductCatalogItem item in productCatalog.allProducts)
		{
			if (string.Equals(e.purchasedProduct.definition.id, item.id, StringComparison.Ordinal))
			{
				validPurchase = true;
				if (onIAPProcessPurchaseSucceed != null)
				{
					onIAPProcessPurchaseSucceed(new IAPProduct
					{
						id = item.id,
						type = (IAPProductType)item.type,
						price = (float)item.googlePrice.value,
						priceTemplateId = item.pricingTemplateID,
						transactionId = e.purchasedProduct.transactionID
					});
				}
				break;
			}
		}

		if (!validPurchase)
		{
			if (onIAPProcessPurchaseFailed != null)
			{
				onIAPProcessPurchaseFailed(new IAPProduct
				{
					id = e.purchasedProduct.definition.id,
					type = (IAPProductType)e.purchasedProduct.definition.type
				}, IAPPurchaseFailureReason.UnknownedProduct);
			}
		}

		return PurchaseProcessingResult.Complete;
	}

	public virtual void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		if (onIAPProcessPurchaseFailed != null)
		{
			// Unity's failure reason is cast by value into IAPPurchaseFailureReason.
			onIAPProcessPurchaseFailed(new IAPProduct
			{
				id = product.definition.id,
				type = (IAPProductType)product.definition.type
			}, (IAPPurchaseFailureReason)failureReason);
		}
	}

	#region Static
	/// <summary>
	/// Creates an IAPManager only when none is in the scene; the new component's Start then runs
	/// InitializeIAP before its first update.
	/// </summary>
	public static void Init()
	{
		var manager = FindObjectOfType<IAPManager>();
		if (manager == null)
		{
			var obj = new GameObject();
			obj.name = "IAPManager";
			manager = obj.AddComponent<IAPManager>();
		}
	}
	#endregion
}
