/*
 * Declares the purchasing contract: Initialize takes the plan list and reports through
 * onInitialized or onInitializationFailed. A purchase from InitiatePurchase is first announced by
 * onProcessPurchase, then ends in onPurchaseComplete, onInvalidReceipt, onPurchaseFailed or
 * onProcessPendingPurchase. A pending purchase is finished with ConfirmPendingPurchase.
 */
using System;
using System.Collections.Generic;
using TellaRel.Extensions;
using TellaRel.Service;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace TellaRel.PurchaseMenu
{
	/**
	 * Interface for abstracting out IAP, so that we can swap out the real behaviour with a stub when testing in the editor
	 */
	public interface IStore
	{
		event Action onInitialized;
		event Action<InitializationFailureReason, string> onInitializationFailed;
		event Action<PurchaseData> onProcessPendingPurchase;
		event Action<PurchaseData> onProcessPurchase;
		event Action<PurchaseData> onPurchaseComplete;
		event Action<Product, PurchaseFailureReason> onPurchaseFailed;
		event Action<bool> onPurchasesRestored;
		event Action onInvalidReceipt;

		bool Initialized { get; }
		/// <summary>
		/// When true, subscription purchases are handed to onProcessPendingPurchase and held
		/// instead of completing at once.
		/// </summary>
		bool UseServerValidation { get; set; }

		void Initialize(IEnumerable<IapProduct> plans);

		Product GetStoreProduct(string productID);
		int GetProductTrialLengthInDays(string productID);

		void InitiatePurchase(string productID);
		void ConfirmPendingPurchase(PurchaseData data);

		bool HasValidReceiptsForAnyProduct();
		bool HasValidReceiptsForAnySubscription();
		bool HasValidReceiptsForAnyNonConsumable();

		PurchaseData GetActiveReceipt();
        string GetLastStoreSpecificPurchaseError();

		void RestorePurchases();
	}
}
