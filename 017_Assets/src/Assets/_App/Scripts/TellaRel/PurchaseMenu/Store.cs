/*
 * Connects the app to Unity IAP. Initialize registers each plan with a ConfigurationBuilder, and
 * UnityPurchasing then calls OnInitialized or OnInitializeFailed on this instance. OnInitialized
 * stores the controller and platform extensions, caches per-platform product metadata that
 * GetProductTrialLengthInDays reads, and finally raises onInitialized. Purchases go from
 * InitiatePurchase through IAP to ProcessPurchase and OnPurchaseFailed, which translate the result
 * into events. Server-validated subscriptions stay pending until ConfirmPendingPurchase. Receipt
 * queries scan the controller's products, so most members need OnInitialized to have run. A launch
 * parameter switches Android non-consumables to consumables and confirms them at startup so they
 * can be bought again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Analytics;
using TellaRel.DeepLink;
using TellaRel.Extensions;
using TellaRel.Service;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace TellaRel.PurchaseMenu
{
	public class Store : IStoreListener, IStore
	{
		public event Action onInitialized;
		public event Action<InitializationFailureReason, string> onInitializationFailed;
		public event Action<PurchaseData> onProcessPendingPurchase;
		public event Action<PurchaseData> onPurchaseComplete;
		public event Action<PurchaseData> onProcessPurchase;
		public event Action<Product, PurchaseFailureReason> onPurchaseFailed;
		public event Action<bool> onPurchasesRestored;
		public event Action onInvalidReceipt;

		public bool Initialized { get; private set; }
		public bool UseServerValidation
		{
			get { return useServerValidation; }
			set { useServerValidation = value; }
		}

		private IStoreController controller;
		private IExtensionProvider extensions;

		private ITransactionHistoryExtensions transactionHistoryExtensions;
		private IAppleExtensions appleExtensions;
		private IGooglePlayStoreExtensions googlePlayStoreExtensions;
		private StandardPurchasingModule module;

		private bool useServerValidation;
        /// <summary>
        /// Set only by Initialize from a launch parameter. ConvertProductType reads it when
        /// products are registered, and OnInitialized reads it when deciding whether to confirm
        /// owned products.
        /// </summary>
        private bool debugConsumeNonConsumables;
		/// <summary>
		/// Filled in OnInitialized on iPhone, and only for products that are available to purchase;
		/// ids that are not cached here make the trial length 0.
		/// </summary>
		private Dictionary<string, IOSProductMetadata> iosProductDetails = new Dictionary<string, IOSProductMetadata>();
		private Dictionary<string, UnityEngine.Purchasing.GoogleProductMetadata> androidProductDetails = new Dictionary<string, UnityEngine.Purchasing.GoogleProductMetadata>();
		

		/**
		 * Connect to IAP service - do this a single time on startup of the app
		 */
		public void Initialize(IEnumerable<IapProduct> plans)
		{
            // Must run before any product is added, because ConvertProductType reads the flag this
            // sets.
            CheckDebugConsumeParameterPresent();
			module = StandardPurchasingModule.Instance();
			module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
			var builder = ConfigurationBuilder.Instance(module);
			foreach (var plan in plans)
			{
				builder.AddProduct(plan.planCode, ConvertProductType(plan.productType));
			}

            UnityPurchasing.Initialize(this, builder);
		}

        private void CheckDebugConsumeParameterPresent()
        {
            if (AppInfoUtility.IsLaunchParameterPresent(DeepLinkParameters.ConsumeNonConsumables))
            {
                Debug.Log("debugConsumeNonConsumables parameter detected");
                this.debugConsumeNonConsumables = true;
            }
        }

        private ProductType ConvertProductType(IAPProductType productType) {
            // Maps the types by enum member name. A name with no match leaves converted at
            // ProductType's default value instead of failing.
            Enum.TryParse(productType.ToString(), out ProductType converted);
            if (this.debugConsumeNonConsumables && Application.platform == RuntimePlatform.Android && converted == ProductType.NonConsumable) {
                Debug.Log("debug: turn non-consumable into consumables");
                converted = ProductType.Consumable;
            }
            return converted;
        }

		/// <summary>
		/// Until this runs, controller and the extension fields are null. The receipt queries then
		/// log an exception and return false or null, GetStoreProduct returns null and
		/// InitiatePurchase throws.
		/// </summary>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Initialized = true;
			this.controller = controller;
			this.extensions = extensions;

			transactionHistoryExtensions = extensions.GetExtension<ITransactionHistoryExtensions>();
			googlePlayStoreExtensions = extensions.GetExtension<IGooglePlayStoreExtensions>();
			appleExtensions = extensions.GetExtension<IAppleExtensions>();

			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
				Dictionary<string, string> appleProductMetadataDictionary = new Dictionary<string, string>();
				appleProductMetadataDictionary = appleExtensions.GetProductDetails();
				foreach (var product in controller.products.all)
				{
					if (product.availableToPurchase)
					{
						// The dictionary indexer throws KeyNotFoundException if the Apple details
						// lack an available product's id. That aborts the rest of this method,
						// including the onInitialized event.
						IOSProductMetadata iosMetadata = JsonUtility.FromJson<IOSProductMetadata>(appleProductMetadataDictionary[product.definition.id]);
						iosProductDetails.Add(product.definition.id, iosMetadata);
					}
				}
			}

			else if (Application.platform == RuntimePlatform.Android)
			{
				foreach (var product in controller.products.all)
				{
					if (product.availableToPurchase)
					{
						androidProductDetails.Add(product.definition.id, product.metadata.GetGoogleProductMetadata());
					}
				}
			}

            // Every product registered as Consumable that has a valid receipt is confirmed,
            // including non-consumables converted by ConvertProductType, so it can be bought
            // again. ConfirmPendingPurchase also raises onPurchaseComplete, so those listeners
            // fire before onInitialized does.
            if (this.debugConsumeNonConsumables) {
                foreach (var product in controller.products.all) {
                    bool consumableNonConsumableProduct = product.definition.type == ProductType.Consumable 
                                                            && this.IsReceiptValid(product);
                    if (consumableNonConsumableProduct) {
                        Debug.Log("Consume non-consumable to be able to test again. id:" + product.definition.id + ",  receipt:" + product.receipt);
                        this.ConfirmPendingPurchase(new PurchaseData(product.definition.id, product.receipt, ProductType.NonConsumable));
                    }
                }
            }

			onInitialized?.Invoke();
		}

		/// <summary>
		/// Reads only the metadata cached in OnInitialized. On iOS, only day and week units count:
		/// for example, 2 weeks gives 14. Other units, other platforms and unknown ids give 0.
		/// </summary>
		public int GetProductTrialLengthInDays(string productID)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if (!iosProductDetails.ContainsKey(productID))
				{
					return 0;
				}
				var unit = iosProductDetails[productID].unit;
				if (unit == IOSProductMetadata.TimeUnit.Days)
				{
					return iosProductDetails[productID].numberOfUnits;
				}
				else if (unit == IOSProductMetadata.TimeUnit.Weeks)
				{
					return iosProductDetails[productID].numberOfUnits * 7;
				}
				return 0;
			}

			else if (Application.platform == RuntimePlatform.Android)
			{
				if (!androidProductDetails.ContainsKey(productID))
				{
					return 0;
				}

				return Iso8601ToTimeSpanToDays(androidProductDetails[productID].freeTrialPeriod);
			}

			return 0;
		}

		/// <summary>
		/// Takes the last character as the unit and the characters between the first and last as
		/// the number. For example, "P7D" gives 7, "P2W" gives 14, "P1M" gives 30 and "P1Y" gives
		/// 365, while any other unit gives 0. A combined value such as "P1Y2M" makes Int32.Parse
		/// throw FormatException.
		/// </summary>
		private static int Iso8601ToTimeSpanToDays(string iso8601Duration)
		{
			if (String.IsNullOrEmpty(iso8601Duration))
			{
				return 0;
			}

			string intervalType = iso8601Duration.Substring(iso8601Duration.Length - 1);
			int numberOfUnits = Int32.Parse(iso8601Duration.Substring(1, iso8601Duration.Length - 2));

			if (intervalType == "D")
			{
				return numberOfUnits;
			}
			else if (intervalType == "W")
			{
				return numberOfUnits * 7;
			}
			else if (intervalType == "M")
			{
				return numberOfUnits * 30;
			}
			else if (intervalType == "Y")
			{
				return numberOfUnits * 365;
			}
			else
			{
				return 0;
			}
		}

		public bool HasValidReceiptsForAnyProduct()
		{
			// Subscriptions are checked first, and the non-consumable scan is skipped when one is
			// found.
			return HasValidReceiptsForAnySubscription() || HasValidReceiptsForAnyNonConsumable();
		}

		public bool HasValidReceiptsForAnyNonConsumable()
		{
			if (controller == null)
			{
				Debug.LogException(new Exception("HasValidReceiptsForAnyNonConsumable called but store not initialized"));
				return false;
			}

			return GetNonConsumableReceipt() != null;
		}

		public bool HasValidReceiptsForAnySubscription()
		{
			return GetSubscriptionReceipt() != null;
		}

		/**
		 * Either returns the product data for product with valid receipt, or null - call when you need to know what to buy.
		 */
		public PurchaseData GetActiveReceipt()
		{
			// A subscription receipt takes priority over a one-time purchase receipt.
			var purchaseData = GetSubscriptionReceipt();

			if (purchaseData != null)
			{
				return purchaseData;
			}

			purchaseData = GetNonConsumableReceipt();

			return purchaseData;
		}

		/**
		 * Returns the product data for the first found non-consumable product with valid receipt - or null.
		 * Note, you can have multiple valid receipts at the same time if the user has bought more than one product during this install (or since the last application reinstall).
		 */
		private PurchaseData GetNonConsumableReceipt()
		{
			if (controller == null)
			{
				Debug.LogException(new Exception("GetNonConsumableReceipt called but store not initialized"));
				return null;
			}

			foreach (var product in controller.products.all)
			{
				// A non-consumable counts only when its id contains "one_time_app_purchase", the
				// same naming rule StoreStub uses. The first match in the controller's product
				// order wins.
				bool validNonConsumableIAP = product.receipt != null 
				                             && product.definition.type == ProductType.NonConsumable
				                             && product.definition.id.Contains("one_time_app_purchase")
				                             && IsReceiptValid(product);
				if (validNonConsumableIAP)
				{
					return new PurchaseData(product.definition.id, product.receipt, ProductType.NonConsumable);
				}
			}

			return null;
		}

		/**
		 * Returns the data for the first found subscription product with valid receipt - or null.
		 * Note, you can have multiple valid receipts at the same time if the user has bought more than one product during this install (or since the last application reinstall).
		 */
		private PurchaseData GetSubscriptionReceipt()
		{
			if (controller == null)
			{
				Debug.LogException(new Exception("GetSubscriptionReceipt called but store not initialized"));
				return null;
			}

			foreach (var product in controller.products.all)
			{
				if (product.receipt != null && 
					product.definition.type == ProductType.Subscription && 
					IsReceiptValid(product))
				{
					return new PurchaseData(product.definition.id, product.receipt, ProductType.Subscription);
				}
			}

			return null;
		}

		/// <summary>
		/// Both overloads forward to onInitializationFailed; this one passes an empty message.
		/// </summary>
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.LogError("Purchasing failed to initialize. Reason: " + error);
			onInitializationFailed?.Invoke(error, string.Empty);
		}

		public void OnInitializeFailed(InitializationFailureReason error, string message)
		{
			Debug.LogError("Purchasing failed to initialize. Reason: " + error + " Message: " + message);
			onInitializationFailed?.Invoke(error, message);
		}

		private void OnDeferred(Product item)
		{
			Debug.Log("Purchase deferred: " + item.definition.id);
		}

		/**
		 * Use this to initiate a purchase of a product defined in App Store
		 */
		public void InitiatePurchase(string planCode)
		{
			if (controller == null)
			{
				throw new InvalidOperationException("Not properly initialized yet");
			}

			controller.InitiatePurchase(planCode);
		}

		/**
		 * Processes a purchase event
		 */
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			var purchaseData = new PurchaseData(e.purchasedProduct.definition.id, e.purchasedProduct.receipt, e.purchasedProduct.definition.type);
			
			// Raised for every purchase before its outcome is decided.
			onProcessPurchase?.Invoke(purchaseData);
			
			//if subscription and server validation is turned on
			if (e.purchasedProduct.definition.type == ProductType.Subscription && useServerValidation)
			{
				onProcessPendingPurchase?.Invoke(purchaseData);

				// Pending keeps the transaction open in IAP until ConfirmPendingPurchase runs
				// after the server check; that call then raises onPurchaseComplete.
				return PurchaseProcessingResult.Pending;
			}

			if (IsReceiptValid(e.purchasedProduct))
			{
				onPurchaseComplete?.Invoke(purchaseData);
			}
			else
			{
				Debug.LogException(new Exception("Invalid receipt, not unlocking content. Receipt might have expired or was faked."));
				onInvalidReceipt?.Invoke();
			}

			// Complete is returned on both receipt branches, so only server-validated
			// subscriptions stay pending.
			return PurchaseProcessingResult.Complete;
		}

		private bool IsReceiptValid(Product product)
		{
			Debug.LogException(new Exception("Receipt validation not available on this platform"));
			return false;
		}

		/**
		 * Informs the user of any errors while processing a purchase
		 */
		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{ 
			Debug.LogError($"Failed purchase for product {product.definition.id} because {reason}");
			// transactionHistoryExtensions is assigned in OnInitialized, so this method and
			// GetLastStoreSpecificPurchaseError depend on initialization having happened.
			Debug.Log($"Store specific error code: {transactionHistoryExtensions.GetLastStoreSpecificPurchaseErrorCode()}");

			if (transactionHistoryExtensions.GetLastPurchaseFailureDescription() != null)
			{
				Debug.Log($"Purchase failure description message: {transactionHistoryExtensions.GetLastPurchaseFailureDescription().message}");
			}

			onPurchaseFailed?.Invoke(product, reason);
		}

        public string GetLastStoreSpecificPurchaseError()
        {
            // The result is the error code's name, followed by " - " and the failure description's
            // message when a description exists.
            var result = transactionHistoryExtensions.GetLastStoreSpecificPurchaseErrorCode().ToString();

            if (transactionHistoryExtensions.GetLastPurchaseFailureDescription() != null)
            {
                return $"{result} - {transactionHistoryExtensions.GetLastPurchaseFailureDescription().message}";
            }

            return result;
        }
		/**
		 * Tells the store that the purchase has been consumed and is ready for purchases again
		 */
		public void ConfirmPendingPurchase(PurchaseData data)
		{
			Debug.Log("ConfirmPendingPurchase : " + data.iapProductID);
            // controller is used without a null check, so this needs OnInitialized to have run.
            // The product comes from GetProduct, which does not check availability.
            controller.ConfirmPendingPurchase(GetProduct(data.iapProductID));
			onPurchaseComplete?.Invoke(data);
		}

		/**
		 * Returns the product from Purchasing or null (!!) if the product does not exist or is not available
		 */
		public Product GetStoreProduct(string planCode) {
			if (controller == null)
			{
				return null;
			}

			// Unlike GetProduct, this also returns null for a product that exists but is not
			// availableToPurchase.
			var capturedProduct = controller.products.all.FirstOrDefault(x => x.definition.id == planCode);

			if (capturedProduct != null)
			{
				if (capturedProduct.availableToPurchase)
				{
					return capturedProduct;
				}
			}
			
			return null;
		}

		/**
		 * Returns the product from Purchasing or null if the product does not exist
		 */
		public Product GetProduct(string productID)
		{
			if (controller?.products != null && !string.IsNullOrEmpty(productID))
			{
				return controller.products.WithID(productID);
			}

			Debug.LogError("Attempted to get unknown product " + productID);
			return null;
		}

		/**
		 * Restores previously bought purchases to recover content
		 */
		public void RestorePurchases()
		{
			// In the editor, restoring reports success at once without contacting any store.
			if (Application.isEditor)
			{
				OnTransactionsRestored(true);
				return;
			}

			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				appleExtensions.RestoreTransactions(OnTransactionsRestored);
			}
			else if (Application.platform == RuntimePlatform.Android && module.appStore == AppStore.GooglePlay)
			{
				googlePlayStoreExtensions.RestoreTransactions(OnTransactionsRestored);
			}
			else OnTransactionsRestored(false);
		}

		/**
		 * Called after any RestorePurchases attempt, even if nothing was bought before
		 */
		private void OnTransactionsRestored(bool success)
		{
			Debug.Log("RestorePurchases result:" + success);
			// Invoked without a null check, so onPurchasesRestored needs a subscriber before
			// RestorePurchases is called.
			onPurchasesRestored.Invoke(success);
		}
	}
}
