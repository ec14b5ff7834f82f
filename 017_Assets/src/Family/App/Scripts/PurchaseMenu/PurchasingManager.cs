/*
 * Loads the purchasable products, runs purchases and restores through an IStore, and forwards
 * receipts to the backend service. Initialize loads the plans once: non-consumables from the
 * settings are joined with the feature's service plans, filtered to those the store returns a
 * product for, filled in with store metadata and cached in iapProducts. Purchase and
 * RestorePurchases each attach local handlers to the store's events, start the store operation and
 * detach those handlers when their subscription is disposed. When server validation is on, a
 * pending purchase goes to the backend first and is confirmed with the store only after the
 * backend answers. Requests that join publicRequests are released together by Dispose.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using TalreLin.Analytics;
using TellaRel.DeepLink;
using TellaRel.Login;
using TellaRel.Service;
using UniRx;
using UnityEngine;
using Purchasing.Common;
using UnityEngine.ResourceManagement.Util;
using UnityEngine.ResourceManagement.Exceptions;
using UnityEngine.Purchasing;
using ProductMetadata = UnityEngine.Purchasing.ProductMetadata;
namespace TellaRel.PurchaseMenu
{
    /// <summary>
    /// Raised by RestorePurchases when the store reports the restore finished with no purchase
    /// processed, and also when the store reports an invalid receipt during a restore.
    /// </summary>
    public class NoPurchasesToRestoreException : Exception { }

    /// <summary>
    /// The purchasing manager acting as a bridge between the service and the store.
    /// Responsible for making purchases, restoring purchases, and handling basic receipt
    /// validation.
    /// If there's anything that requires payment, the purchasing manager should
    /// be managing the transactions.
    /// In general, the GUI should only be talking to the purchasing manager and login
    /// manager for any backend requests. If you're in the GUI and you don't see a login
    /// manager or purchasing manager, something's wrong!
    /// </summary>
    public class PurchasingManager : IDisposable
    {
        /// <summary>
        /// Set only after a plan load succeeds; from then on Initialize returns the cached array
        /// without asking the service or the store again.
        /// </summary>
        bool initialized = false;

        /// <summary>
        /// Null until Initialize succeeds; RestorePurchases matches restored product IDs against
        /// the plan codes in this array.
        /// </summary>
        IapProduct[] iapProducts;

        ILoginAccessController loginAccess;

        ITellaRelService service;

        /// <summary>
        /// Optional; LogReceipt only checks it for null and logs nothing while it is absent.
        /// </summary>
        private SlackMessageSender slackMessageSender;

        /// <summary>
        /// Its events are shared by every caller; each plan load, purchase or restore adds its own
        /// handlers and removes them again when it finishes or is disposed.
        /// </summary>
        private IStore store;

        /// <summary>
        /// Simple disposable that holds any requests made public to the app, which
        /// should be canceled when this manager is disposed of.
        /// </summary>
        readonly CompositeDisposable publicRequests = new CompositeDisposable();

        /// <summary>
        /// Passed to the service's GetPlansContaining to choose which plans are loaded.
        /// </summary>
        readonly string featureName;

        private IAPLocalizationFilter iAPLocalizationFilter;
        public IAPLocalizationFilter IAPLocalizationFilter => iAPLocalizationFilter;
        public string FeatureName => featureName;

        public IEnumerable<IapProduct> IapProducts => iapProducts;

        public string CurrentUserId
        {
            get { return this.loginAccess.CurrentUserID; }
        }
       
        /// <summary>
        /// The message sender may be left null, which turns receipt logging off.
        /// </summary>
        public PurchasingManager(string featureName, NonConsumablesSettings nonConsumablesSettings, ITellaRelService service, IStore store, ILoginAccessController loginAccess, SlackMessageSender slackMessageSender = null)
        {
            this.featureName = featureName;
            this.loginAccess = loginAccess;
            this.service = service;
            this.store = store;
            _nonConsumablesSettings = nonConsumablesSettings;
            this.slackMessageSender = slackMessageSender;
            // Built from the same non-consumable settings that later feed the candidate plan list.
            iAPLocalizationFilter = new IAPLocalizationFilter(_nonConsumablesSettings);
        }

        private NonConsumablesSettings _nonConsumablesSettings;

        /// <summary>
        /// Before the first success, each subscription starts a fresh load through
        /// GetSubscriptionPlans; errors from that load are passed on to the subscriber unchanged.
        /// </summary>
        public IObservable<IEnumerable<IapProduct>> Initialize()
        {
            if (initialized)
            {
                return Observable.Return(iapProducts);
            }

            return Observable.Create<IEnumerable<IapProduct>>(observer =>
            {
                return GetSubscriptionPlans()
                    .Subscribe(plans =>
                    {
                        // ToArray runs the lazy store filter and metadata fill once and caches the
                        // result, while the subscriber still receives the sequence it was given.
                        iapProducts = plans.ToArray();
                        initialized = true;
                        observer.OnNext(plans);
                    }, observer.OnError).AddTo(publicRequests);
            });
        }

        /// <summary>
        /// Get a list of subscription plans' IDs, as well as their metadata.
        ///
        /// The non-consumables from the settings and the plans from the service
        /// are combined, then only those the store knows are kept, filled in with
        /// the store's localized price and trial length.
        /// </summary>
        public IObservable<IEnumerable<IapProduct>> GetSubscriptionPlans()
        {
            // Runs two stages: candidate plans from settings and service, then the store stage.
            // The holder is also added to publicRequests, so disposing the manager cancels the
            // load.
            return Observable.Create<IEnumerable<IapProduct>>(o =>
            {
                var chainRequest = new MultipleAssignmentDisposable();
                
                chainRequest.Disposable = GetCandidatePlansFromConfig()
                  .Subscribe(plans => chainRequest.Disposable = GetSubscriptionPlansFromStore(plans).Subscribe(o.OnNext, o.OnError), o.OnError);
                return chainRequest.AddTo(publicRequests);
            });
        }

        private IObservable<IEnumerable<IapProduct>> GetCandidatePlansFromConfig()
        {
            // Settings non-consumables come first, then the service plans; for example two
            // settings and three service plans give five candidates in that order.
            return Observable.Create<IEnumerable<IapProduct>>(o => GetSubscriptionPlansFromService()
              .Subscribe(plansFromService => o.OnNext(GetNonConsumablesFromProductSettings().Concat(plansFromService)), o.OnError));
        }

        /// <summary>
        /// Only planCode and productType are set here; price, currency and trial fields stay at
        /// their defaults until the store stage fills them.
        /// </summary>
        private IEnumerable<IapProduct> GetNonConsumablesFromProductSettings()
        {
            var productsInProductSettings = new List<IapProduct>();
            foreach (var nonConsumableSetting in _nonConsumablesSettings.ToList())
            {
                var product = new IapProduct();
                // Uses the same PurchaseUtility prefix helper as the service plans, so both
                // sources end up with plan codes built the same way.
                product.planCode = PurchaseUtility.PrependPrefixToPlanName(nonConsumableSetting);
                product.productType = IAPProductType.NonConsumable;
                productsInProductSettings.Add(product);
            }

            return productsInProductSettings;
        }

        private IObservable<IEnumerable<IapProduct>> GetSubscriptionPlansFromService()
        {
            // Do rewrites the plan codes in place before the plans reach the subscriber, so every
            // later stage sees prefixed codes.
            return Observable.Create<IEnumerable<IapProduct>>(o => service.GetPlansContaining(featureName).Do(plans => PrependPrefixToPlanNames(plans))
                .Subscribe(o.OnNext, o.OnError));
        }


        /// <summary>
        /// Changes each plan object in place and returns the same array instance, not a copy.
        /// </summary>
        public IapProduct[] PrependPrefixToPlanNames(IapProduct[] plans)
        {
            foreach (var plan in plans)
            {
                plan.planCode = PurchaseUtility.PrependPrefixToPlanName(plan.planCode);
            }
            return plans;
        }

        /// <summary>
        /// Initializes the store with the candidate plans only if it isn't initialized yet;
        /// otherwise the existing store products are used straight away.
        /// </summary>
        private IObservable<IEnumerable<IapProduct>> GetSubscriptionPlansFromStore(IEnumerable<IapProduct> plans)
        {
            return Observable.Create<IEnumerable<IapProduct>>(o =>
            {
                if (!store.Initialized)
                {
                    // Handlers are attached before Initialize is called, so a result raised during
                    // that call is still caught.
                    store.onInitialized += OnInitialized;
                    store.onInitializationFailed += OnInitializationFailed;
                    store.Initialize(plans);
                }
                else
                {
                    OnInitialized();
                }

                void OnInitialized()
                {
                    // Handlers are removed first, so a later store initialization can't push into
                    // this finished request.
                    FinishInit();
                    // take the plans that were initialized from the service, and add in
                    // their store metadata
                    o.OnNext(
                        plans
                          .Where(plan => store.GetStoreProduct(plan.planCode) != null)
                          .Select(plan =>
                          {
                              var product = store.GetStoreProduct(plan.planCode);
                              // The store's decimal price is narrowed to float; the formatted
                              // string is kept as well for display.
                              plan.localizedPrice = (float) product.metadata.localizedPrice;
                              plan.localizedPriceString = product.metadata.localizedPriceString;
                              plan.isoCurrencyCode = product.metadata.isoCurrencyCode;
                              plan.trialIntervalLength = store.GetProductTrialLengthInDays(plan.planCode);
                              return plan;
                          })
                    );
                }

                void OnInitializationFailed(InitializationFailureReason initializationFailureReason, string message)
                {
                    FinishInit();
                    // The failure reason and the store's message are merged into one plain
                    // exception message.
                    o.OnError(new Exception(initializationFailureReason.ToString() + " -> Message: " + message));
                }

                void FinishInit()
                {
                    store.onInitialized -= OnInitialized;
                    store.onInitializationFailed -= OnInitializationFailed;
                }

                // remove reference to the delegates
                return Disposable.Create(FinishInit);
            });
        }

        private void LogReceipt(string receipt)
        {
            // Both the Logreceipt launch parameter and a message sender are required; otherwise
            // receipts are not logged at all.
            if(AppInfoUtility.IsLaunchParameterPresent(DeepLinkParameters.Logreceipt) && slackMessageSender != null)
            {
                Debug.Log("LogReceipt:" + receipt);
                LogLongText(receipt);
            }
        }

        // no character limit when logging to console
        private void LogLongText(string report)
        {
            var maxLenght = 1000;
            if (report.Length > maxLenght)
            {
                if (string.IsNullOrEmpty(report))
                {
                    throw new ArgumentException();
                }

                for (var i = 0; i < report.Length / maxLenght; i++)
                {
                    Debug.Log(report.Substring(i * maxLenght, maxLenght));
                }

                var remainder = report.Length % maxLenght;
                // When the length is an exact multiple, such as 2000, the full chunks already
                // cover everything and no remainder is logged.
                if (remainder != 0)
                {
                    Debug.Log(report.Substring(report.Length - remainder, remainder));
                }
            }
            else
            {
                Debug.Log(report);
            }
        }
        /// <summary>
        /// Attempt to purchase a specified plan
        /// </summary>
        /// <param name="plan">Plan to puchase</param>
        /// <returns>Observable exposing whether or not the purchase was successful</returns>
        public IObservable<IapProduct> Purchase(IapProduct plan)
        {
            // Thrown at call time, before any subscription, so the caller gets it directly rather
            // than through OnError.
            if (plan == null)
            {
                throw new ArgumentException("plan cannot be empty.");
            }

            return Observable.Create<IapProduct>(o =>
            {
                // Holds the backend receipt call so that disposing the purchase cancels it too.
                var recordPurchaseRequest = new SingleAssignmentDisposable();

                void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason reason)
                {
                    // We'll only see a pseudo failure if the user closed out of the purchase app prior to finalizing the
                    // purchase.
                    // In the editor simply treat this as a user cancel.
                    if (Application.isEditor && reason == PurchaseFailureReason.PurchasingUnavailable)
                    {
                        reason = PurchaseFailureReason.UserCancelled;
                    }
                    // The plan and reason travel with the exception so the caller can tell which
                    // purchase failed and why.
                    o.OnError(new RecoverablePurchaseException(plan, reason,
                        string.Format("{0} purchase failed: {1}", product.definition.id, reason)));
                }

                void OnCompletePurchase(PurchaseData data)
                {
                    LogReceipt(data.receipt);
                    o.OnNext(plan);
                }

                void OnInvalidReceipt()
                {
                    o.OnError(new Exception(plan.planCode + " purchase failed: invalid receipt"));
                }

                // Only logs; the plan is emitted by the pending or complete handler, depending on
                // the validation mode chosen below.
                void OnProcessPurchase(PurchaseData data)
                {
                    Debug.Log("Purchase OnProcessPurchase productId:" + data.iapProductID);
                    LogReceipt(data.receipt);
                }

                void OnProcessPurchasePending(PurchaseData data)
                {
                    Debug.Log("Purchase.OnProcessPurchasePending");

                    //We can't use server validation in the editor because of mobile notifications plugin.
                    if (Application.isEditor)
                    {
                        o.OnNext(plan);
                        return;
                    }

                    recordPurchaseRequest.Disposable = service
                        .SendReceiptToBackend(data.iapProductID, data.receipt, CurrentUserId, loginAccess.CurrentUserIsStubUser, data.productType == UnityEngine.Purchasing.ProductType.NonConsumable)
                        .Subscribe(x =>
                        {
                            Debug.Log("SendSubscriptionPurchaseReceipt.OnComplete --planCode:" + data.iapProductID);
                            // The purchase is confirmed only after the backend call emits; if the
                            // backend call fails, its error goes to the observer and
                            // ConfirmPendingPurchase isn't called.
                            store.ConfirmPendingPurchase(data);
                            o.OnNext(plan);
                        }, o.OnError);
                }

                void TearDownHandlers()
                {
                    // Removes all five handlers, including ones this mode never added; removing a
                    // delegate that isn't attached leaves the event unchanged.
                    store.onProcessPendingPurchase -= OnProcessPurchasePending;
                    store.onProcessPurchase -= OnProcessPurchase;
                    store.onPurchaseFailed -= OnPurchaseFailed;
                    store.onPurchaseComplete -= OnCompletePurchase;
                    store.onInvalidReceipt -= OnInvalidReceipt;
                }

                // Failure and invalid-receipt handlers are attached in every mode.
                store.onPurchaseFailed += OnPurchaseFailed;
                store.onInvalidReceipt += OnInvalidReceipt;

                store.onProcessPurchase += OnProcessPurchase;
                Debug.Log($"PurchasingManager.Purchase plan.productType {plan.productType}   loginAccess.LoggedInAndSessionNotExpired:" + loginAccess.LoggedInAndSessionNotExpired());
                // Server validation is used for subscriptions while logged in with a live session,
                // or whenever the Logreceipt launch parameter is present; every other case uses
                // local completion.
                if (plan.productType == IAPProductType.Subscription && loginAccess.LoggedInAndSessionNotExpired())
                {
                    store.UseServerValidation = true;
                    // As long we're using server validation, we should keep on using:
                    store.onProcessPendingPurchase += OnProcessPurchasePending;
                }
                
                else if (AppInfoUtility.IsLaunchParameterPresent(DeepLinkParameters.Logreceipt))
                {
                    store.UseServerValidation = true;
                    store.onProcessPendingPurchase += OnProcessPurchasePending;
                }
                else
                {
                    store.UseServerValidation = false;
                    // Without server validation, the store's completion event alone emits the
                    // plan.
                    store.onPurchaseComplete += OnCompletePurchase;
                }

                // All handlers are in place before the purchase starts, so no store event raised
                // by this call is missed.
                store.InitiatePurchase(plan.planCode);


                // Disposal detaches the handlers and cancels any backend call; joining
                // publicRequests lets the manager's Dispose do the same.
                return Disposable.Create(
                        () =>
                        {
                            TearDownHandlers();
                            recordPurchaseRequest.Dispose();
                        }
                    ).AddTo(publicRequests);
            });
        }


        /// <summary>
        /// Query the store to restore transactions we've previously purchased
        /// </summary>
        public IObservable<IapProduct> RestorePurchases()
        {
            // Attaches both the pending and the completion handlers, so restored products are
            // reported whichever path the store takes.
            return Observable.Create<IapProduct>(o =>
            {
                // Counts products the store processes during this restore; OnPurchasesRestored
                // reads it to decide between completion and an error.
                int countPurchasesToRestore = 0;
                var recordPurchaseRequest = new SingleAssignmentDisposable();
                // Shared by every handler below; each emission sends the plan most recently
                // matched in OnProcessPurchase.
                IapProduct plan = null;

                void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason reason)
                {
                    // We'll only see a pseudo failure if the user closed out of the purchase app prior to finalizing the
                    // purchase.
                    // In the editor simply treat this as a user cancel.
                    if (Application.isEditor && reason == PurchaseFailureReason.PurchasingUnavailable)
                    {
                        reason = PurchaseFailureReason.UserCancelled;
                    }
                    o.OnError(new RecoverablePurchaseException(plan, reason,
                        string.Format("{0} purchase failed: {1}", product.definition.id, reason)));
                }

                void OnCompletePurchase(PurchaseData data)
                {
                    LogReceipt(data.receipt);
                    o.OnNext(plan);
                }

                void OnProcessPurchase(PurchaseData data)
                {
                    // Null when no cached plan has this product ID; the search is a plain planCode
                    // equality match.
                    plan = this.iapProducts.FirstOrDefault(x => x.planCode == data.iapProductID);
                    Debug.Log("RestorePurchases OnProcessPurchase productId:" + data.iapProductID 
                                                                             + "  countPurchasesToRestore:" + countPurchasesToRestore
                                                                             + "  time:" + Time.frameCount);
                    countPurchasesToRestore++;
                }

                void OnProcessPurchasePending(PurchaseData data)
                {
                    Debug.Log("RestorePurchases.OnProcessPurchasePending");

                    //We can't use server validation in the editor because of mobile notifications plugin.
                    if (Application.isEditor)
                    {
                        o.OnNext(plan);
                        return;
                    }

                    recordPurchaseRequest.Disposable = service
                        .SendReceiptToBackend(data.iapProductID, data.receipt, CurrentUserId, loginAccess.CurrentUserIsStubUser, data.productType == UnityEngine.Purchasing.ProductType.NonConsumable)
                        .Subscribe(x =>
                        {
                            Debug.Log("RestorePurchases SendSubscriptionPurchaseReceipt.OnComplete --planCode:" + data.iapProductID);
                            // Confirmation again waits for the backend call to emit.
                            store.ConfirmPendingPurchase(data);
                            o.OnNext(plan);
                        }, o.OnError);
                }

                void TearDownHandlers()
                {
                    store.onProcessPendingPurchase -= OnProcessPurchasePending;
                    store.onProcessPurchase -= OnProcessPurchase;
                    store.onPurchaseFailed -= OnPurchaseFailed;
                    store.onPurchaseComplete -= OnCompletePurchase;
                    store.onPurchasesRestored -= OnPurchasesRestored;
                    store.onInvalidReceipt -= OnInvalidReceipt;
                }

                void OnPurchasesRestored(bool result)
                {
                    Debug.Log("RestorePurchases OnPurchasesRestored result:" + result.ToString() + "  countPurchasesToRestore:" + countPurchasesToRestore + "  time:" + Time.frameCount);
                    // For example, two processed products before the store reports the restore
                    // finished give a count of 2 and complete the sequence, while zero gives
                    // NoPurchasesToRestoreException.
                    if (countPurchasesToRestore == 0)
                    {
                        o.OnError(new NoPurchasesToRestoreException());
                        return;
                    }
                    o.OnCompleted();
                }

                void OnInvalidReceipt()
                {
                    // During a restore an invalid receipt is reported as having nothing to
                    // restore.
                    o.OnError(new NoPurchasesToRestoreException());
                }

                store.onPurchaseFailed += OnPurchaseFailed;

                store.onProcessPurchase += OnProcessPurchase;

                store.onPurchasesRestored += OnPurchasesRestored;

                store.onInvalidReceipt += OnInvalidReceipt;

                store.onProcessPendingPurchase += OnProcessPurchasePending;

                store.onPurchaseComplete += OnCompletePurchase;

                // Every handler is attached before the restore starts.
                store.RestorePurchases();

                // Same disposal pattern as Purchase: detach handlers, cancel the backend call,
                // join publicRequests.
                return Disposable.Create(
                        () =>
                        {
                            TearDownHandlers();
                            recordPurchaseRequest.Dispose();
                        }
                    ).AddTo(publicRequests);
            });

        }

        /// <summary>
        /// Check if the store holds a valid receipt for any non-consumable
        /// </summary>
        /// <returns>True if a valid non-consumable receipt is present, false otherwise</returns>
        public IObservable<bool> CheckLocalOneTimePurchaseReceiptPresent()
        {
            // Waits for Initialize so the store is set up, then emits one bool from the store's
            // non-consumable receipt check; Initialize errors are passed on.
            return Observable.Create<bool>(o => Initialize().Subscribe(products =>
            {
                if (store.HasValidReceiptsForAnyNonConsumable())
                {
                    o.OnNext(true);

                    return;
                }

                o.OnNext(false);
            }, o.OnError));
        }

        /// <summary>
        /// Fire-and-forget: the result is only logged, and the not-logged-in check throws at call
        /// time rather than through an observable.
        /// </summary>
        public void SaveReceiptToBackend()
        {
            Debug.Log("SaveReceiptToBackend");          
            if (!loginAccess.LoggedIn)
            {
                throw new OperationException("Cannot Save Receipt to Backend when not logged in.");
            }
            Initialize().Subscribe(plans =>
            {
                // The active receipt is read only after Initialize emits, so the store is set up
                // by then.
                var data = store.GetActiveReceipt();
                
                if (data == null)
                {
                    // A missing receipt is logged as an exception only outside the editor; in the
                    // editor it passes silently.
                    if (!Application.isEditor) { Debug.LogException(new Exception("SaveReceiptToBackend null receipt")); }
                }
                else
                {
                    // Only non-consumable and subscription receipts are sent; any other product
                    // type is logged and skipped.
                    if(data.productType != ProductType.NonConsumable && data.productType != ProductType.Subscription)
                    {
                        Debug.LogException(new Exception("unexpected productType: " + data.productType));
                    }
                    else
                    {
                        // The last argument marks a non-consumable receipt, using the same flag
                        // rule as Purchase and RestorePurchases.
                        service
                            .SendReceiptToBackend(data.iapProductID, data.receipt, CurrentUserId, loginAccess.CurrentUserIsStubUser, data.productType == UnityEngine.Purchasing.ProductType.NonConsumable)
                            .Subscribe(_ =>
                            {
                                Debug.Log("SaveReceiptToBackend complete, planCode:" + data.iapProductID);
                            },
                                e =>
                                {
                                    Debug.LogException(new Exception("SaveReceiptToBackend error saving, planCode:" + data.iapProductID + ", error:" + e.ToString()));
                                }).AddTo(publicRequests);
                    }
                }
            });
        }

        /// <summary>
        /// Check if the store holds a valid receipt for any subscription
        /// </summary>
        /// <returns>True if a valid subscription receipt is present, false otherwise</returns>
        public IObservable<bool> CheckLocalSubscriptionReceiptPresent()
        {
            // Same pattern as the non-consumable check, using the subscription receipt check
            // instead.
            return Observable.Create<bool>(o => Initialize().Subscribe(products =>
            {
                Debug.Log("Store initalized");
                if (store.HasValidReceiptsForAnySubscription())
                {
                    o.OnNext(true);

                    return;
                }

                o.OnNext(false);
            }, o.OnError));
        }

        /// <summary>
        /// Synchronous pass-through to the store; unlike the observable checks it does not wait for
        /// Initialize.
        /// </summary>
        public bool HasValidReceiptsForAnyProduct()
        {
            return store.HasValidReceiptsForAnyProduct();
        }

        public bool HasValidReceiptsForAnySubscription()
        {
            return store.HasValidReceiptsForAnySubscription();
        }
  
        public bool HasValidReceiptsForAnyNonConsumable()
        {
            return store.HasValidReceiptsForAnyNonConsumable();
        }

        /// <summary>
        /// Passes the store's last store-specific purchase error through unchanged.
        /// </summary>
        public string GetLastStoreSpecificPurchaseError()
        {
            return store.GetLastStoreSpecificPurchaseError();
        }

        public void Dispose()
        {
            // Disposing the composite detaches the handlers and cancels the requests held in it;
            // UniRx disposes anything added to it afterwards immediately.
            publicRequests?.Dispose();
        }
    }
}
