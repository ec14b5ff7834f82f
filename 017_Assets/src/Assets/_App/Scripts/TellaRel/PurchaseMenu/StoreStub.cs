/*
 * Simulates the IStore contract in memory from a fixed product list. Events that the real store
 * receives from IAP are raised here either directly or after a UniRx timer of delay seconds.
 * Initialize must come first: it stores the plans for trial lengths, and it sets Initialized only
 * when the timer fires. Until then, purchases and restores throw and GetStoreProduct returns null.
 * purchasedProduct is the only ownership state: InitiatePurchase and RestorePurchases set it, and
 * the receipt queries and GetActiveReceipt read it. A product id containing
 * "one_time_app_purchase" marks a non-consumable, and every other id is treated as a subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaRel.Service;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;

namespace TellaRel.PurchaseMenu
{
	public class StoreStub : IStore
	{
		public event Action onInitialized;
		public event Action<InitializationFailureReason, string> onInitializationFailed;
		public event Action<PurchaseData> onProcessPendingPurchase;
		public event Action<PurchaseData> onProcessPurchase;
		public event Action<PurchaseData> onPurchaseComplete;
		public event Action<Product, PurchaseFailureReason> onPurchaseFailed;
		public event Action<bool> onPurchasesRestored;
		public event Action onInvalidReceipt;

		public bool Initialized { get; private set; }
		/// <summary>
		/// One wait shared by simulated initialization, pending purchases and restores; the default
		/// delay of 0.25 gives 250 ms.
		/// </summary>
		public TimeSpan DelayTimeSpan
		{
			get { return TimeSpan.FromSeconds(delay); }
		}
		public bool UseServerValidation
		{
			get { return useServerValidation; }
			set { useServerValidation = value; }
		}
		private enum RestoreTestCase
		{
			SuccessfullyRestoreNonConsumable,
			FailToRestoreNonConsumable,
			NothingToRestore
		}
		
		private readonly List<Product> products = new List<Product>();

		private float delay;
		/// <summary>
		/// Set as soon as a purchase or restore starts, before its completion event fires. Until
		/// then, nothing counts as owned.
		/// </summary>
		private Product purchasedProduct;
		private IEnumerable<IapProduct> plans;
		private bool useServerValidation;

		public StoreStub(IEnumerable<Product> products, float delay = 0.25f)
		{
			this.products.AddRange(products);
			this.delay = delay;
		}

		public void Initialize(IEnumerable<IapProduct> plans)
		{
			this.plans = plans;
			// Initialized changes only when the timer fires, so calls made right after Initialize
			// still see a store that is not initialized.
			Observable.Timer(DelayTimeSpan).Subscribe(_ =>
			{
				Initialized = true;
				this.onInitialized?.Invoke();
			});
		}

		public Product GetStoreProduct(string productID)
		{
			// Matches by id only, without checking availability; the product is returned only once
			// initialized, though the log line is written either way.
			Product capturedProduct = products.FirstOrDefault(p => p.definition.id == productID);
			if (capturedProduct != null)
			{
				Debug.Log("candidate product Found in stub store: " + productID);
			}
			else
			{
				Debug.Log("candidate product Not Available to sell in stub store: " + productID + ". Will not try to sell this product");
			}

			if (Initialized)
			{
				return capturedProduct;
			}
			else {
				return null;
			}
		}	

		public int GetProductTrialLengthInDays(string productID)
		{
			// plans is set by Initialize, so calling this earlier passes null to FirstOrDefault,
			// which throws. Units are compared exactly: for example, "MONTHS" with length 3 gives
			// 90, while lowercase or unknown units give 0.
			var plan = plans.FirstOrDefault(p => p.planCode == productID);

			if (plan != null)
			{
				if (plan.trialIntervalUnit == "DAYS")
				{
					return plan.trialIntervalLength;
				}
				else if (plan.trialIntervalUnit == "WEEKS")
				{
					return plan.trialIntervalLength * 7;
				}
				else if (plan.trialIntervalUnit == "MONTHS")
				{
					return plan.trialIntervalLength * 30;
				}
				else if (plan.trialIntervalUnit == "YEARS")
				{
					return plan.trialIntervalLength * 365;
				}
			}

			return 0; 
		}


		public void InitiatePurchase(string productID)
		{
			if (!Initialized)
			{
				throw new InvalidOperationException("Not properly initialized");
			}

			// The data always says Subscription, whatever the product's real type is.
			var purchaseData = new PurchaseData(productID,"stub receipt", ProductType.Subscription);
			
			onProcessPurchase?.Invoke(purchaseData);

			// An id missing from the product list leaves capturedProduct null, and the log line
			// below then throws NullReferenceException.
			Product capturedProduct = products.FirstOrDefault(p => p.definition.id == productID);
			purchasedProduct = capturedProduct;

			Debug.Log(String.Format("StoreStub InitiatePurchase productID:{0}   useServerValidation:{1}    product.definition.type:{2}", productID, useServerValidation, capturedProduct.definition.type));

			// Matches Store.ProcessPurchase: server-validated subscriptions arrive later through
			// onProcessPendingPurchase, and everything else completes synchronously.
			if (capturedProduct.definition.type == ProductType.Subscription && useServerValidation) {
				Observable.Timer (DelayTimeSpan).Subscribe (_ => {
					onProcessPendingPurchase?.Invoke (purchaseData);
				});
			}
			else {
				onPurchaseComplete?.Invoke (purchaseData);
			}
		}

		/// <summary>
		/// No pending state is kept; this only reports completion for the data it is given.
		/// </summary>
		public void ConfirmPendingPurchase(PurchaseData subscriptionPurchaseData)
		{
			onPurchaseComplete?.Invoke(subscriptionPurchaseData);
		}

		public bool HasValidReceiptsForAnyProduct()
		{
			return HasValidReceiptsForAnySubscription() || HasValidReceiptsForAnyNonConsumable();
		}

		public bool HasValidReceiptsForAnySubscription()
		{
			//product ids without "one_time_app_purchase" are treated as subscriptions
			if (purchasedProduct != null && !purchasedProduct.definition.id.Contains("one_time_app_purchase"))
			{
				return true;
			}
			return false;
		}

		public bool HasValidReceiptsForAnyNonConsumable()
		{
			//product ids containing "one_time_app_purchase" are treated as non-consumables
			if (purchasedProduct != null && purchasedProduct.definition.id.Contains("one_time_app_purchase"))
			{
				return true;
			}
			return false;
		}

		public PurchaseData GetActiveReceipt()
		{
			if (purchasedProduct != null)
			{
				// The receipt falls back to "stub receipt", and the type is always Subscription,
				// even for a restored one-time purchase.
				return new PurchaseData(purchasedProduct.definition.id, purchasedProduct.receipt != null ? purchasedProduct.receipt : "stub receipt", ProductType.Subscription);
			}

			return null;
		}

        public string GetLastStoreSpecificPurchaseError()
        {
            return string.Empty;
        }

		/**
		 * Simulates restoring a non-consumable purchase.
		 */
		public void RestorePurchases()
		{
			if (!Initialized)
			{
				throw new InvalidOperationException("Not properly initialized");
			}

			// Restores the first product whose id contains "one_time_app_purchase"; if there is
			// none, the next line throws NullReferenceException.
			Product nonConsumableProduct = products.FirstOrDefault(x => x.definition.id.Contains("one_time_app_purchase"));

			var purchaseData = new PurchaseData(nonConsumableProduct.definition.id, "stub receipt", ProductType.NonConsumable);

			// Fixed to the success path; changing this value selects the failure or
			// nothing-to-restore simulation. Only NothingToRestore raises onPurchasesRestored.
			RestoreTestCase testCase = RestoreTestCase.SuccessfullyRestoreNonConsumable;

			switch (testCase)
			{
				default:
				case RestoreTestCase.SuccessfullyRestoreNonConsumable:
					onProcessPurchase?.Invoke(purchaseData);
					purchasedProduct = nonConsumableProduct;
					Observable.Timer(DelayTimeSpan).Subscribe(_ => { onPurchaseComplete?.Invoke(purchaseData); } );
					break;

				case RestoreTestCase.FailToRestoreNonConsumable:
					onProcessPurchase?.Invoke(purchaseData);
					Observable.Timer(DelayTimeSpan).Subscribe(_ => { onPurchaseFailed?.Invoke(products[0], PurchaseFailureReason.Unknown); } );
					break;

				case RestoreTestCase.NothingToRestore:
					onPurchasesRestored?.Invoke(true);
					break;
			}
		}
	}
}
