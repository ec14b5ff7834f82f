/*
 * Drives the choose-plan screen. Initialize filters the offered products and splits them into
 * one-time and subscription view data for the screen, Launch wires the screen's events, and
 * confirming starts a store purchase for the selected plan. A successful purchase ends the screen
 * with Continue and the plan. A cancellation leaves the screen open, and any other failure shows
 * an error alert and also leaves it open. Close and Back end the screen with no plan. Initialize
 * must run before a purchase, since Purchase looks the selected id up among the products it
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaRel.Service;
using TellaRel.UserDialogSystem;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using static TellaRel.PurchaseMenu.ChoosePlanViewScreenCompletion;

namespace TellaRel.PurchaseMenu
{
    public class ChoosePlanViewController : ScreenController<ChoosePlanView>
    {
        [SerializeField] private string termsAndConditionsUrl = default;

        /// <summary>
        /// Starts empty, so a purchase before Initialize finds no plan and only logs an error
        /// instead of failing on null.
        /// </summary>
        private IapProduct[] products = Array.Empty<IapProduct>();
        /// <summary>
        /// Holds the pending purchase subscription; assigning a new one disposes the previous, so
        /// only the latest request can deliver a result.
        /// </summary>
        private readonly SerialDisposable purchaseRequest = new SerialDisposable();

        public void Initialize(bool showCrossButton, bool hasFreeTrail, IEnumerable<IapProduct> products, string bundleId)
        {
            // The filter keeps every subscription but at most one non-consumable, so the screen
            // offers a single one-time option.
            this.products = TellaRelManager.Instance.PurchasingManager.IAPLocalizationFilter.Filter(products).ToArray();

            // Products of any type other than these two reach neither list but stay in products.
            var nonConsumables = this.products
                .Where(x => x.productType == IAPProductType.NonConsumable)
                .Select(ToNonConsumableViewData)
                .ToArray();
            var subscriptionPlans = this.products
                .Where(x => x.productType == IAPProductType.Subscription)
                .Select(ToSubscriptionPlanViewData)
                .ToArray();

            Screen.Initialize(showCrossButton, hasFreeTrail, nonConsumables, subscriptionPlans, bundleId);
        }

        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            // Removing before adding keeps each handler registered once when the screen is
            // launched again.
            Unsubscribe();
            Subscribe();
        }

        private void OnDestroy()
        {
            // Disposing the holder also disposes a purchase still pending, so its callbacks don't
            // run after the controller is destroyed.
            purchaseRequest.Dispose();
        }

        private void Subscribe()
        {
            // Selection is handled by the screen itself; Purchase later reads the choice back
            // through SelectedProductId.
            Screen.OnPurchaseOptionSelected += Screen.SetSelectedPurchaseOption;
            Screen.OnConfirmPlan += Purchase;
            Screen.OnClose += Close;
            Screen.OnBack += Back;
            Screen.OnTermsAndConditions += OpenTermsAndConditions;
        }

        private void Unsubscribe()
        {
            Screen.OnPurchaseOptionSelected -= Screen.SetSelectedPurchaseOption;
            Screen.OnConfirmPlan -= Purchase;
            Screen.OnClose -= Close;
            Screen.OnBack -= Back;
            Screen.OnTermsAndConditions -= OpenTermsAndConditions;
        }

        private void Purchase()
        {
            // Nothing selected and an id missing from the filtered products both end here with an
            // error log and no purchase.
            var plan = products.FirstOrDefault(x => x.planCode == Screen.SelectedProductId);
            if (plan == null)
            {
                Debug.LogError("No plan selected");
                return;
            }

            // The spinner is keyed to this controller and hidden again in both the success and the
            // failure handler.
            Manager.Spinner.SetVisible(true, this);
            // First passes on only the first outcome and then ends the subscription; a sequence
            // that ends empty reaches OnPurchaseFailed as an error.
            purchaseRequest.Disposable = Manager.PurchasingManager.Purchase(plan)
                .First()
                .Subscribe(OnPurchaseComplete, OnPurchaseFailed);
        }

        private void OnPurchaseComplete(IapProduct plan)
        {
            Manager.Spinner.SetVisible(false, this);
            Analytics.LogEvent("Purchase Complete", new Dictionary<string, object>
            {
                { "subscription_plan_code", plan.planCode },
                { "price", plan.localizedPrice },
                { "currency", plan.isoCurrencyCode }
            });

            // Handlers are removed before completing, so further taps on this screen do nothing
            // after the result is delivered.
            Unsubscribe();
            Complete(new ChoosePlanViewScreenCompletion(NextAction.Continue, plan));
        }

        private void OnPurchaseFailed(Exception exception)
        {
            Manager.Spinner.SetVisible(false, this);
            Debug.LogException(exception);

            // A user cancellation gets its own event and no alert, and the screen stays open so
            // the user can choose again.
            if (exception is RecoverablePurchaseException recoverable && recoverable.Reason == PurchaseFailureReason.UserCancelled)
            {
                Analytics.LogEvent("Purchase Cancelled");
                return;
            }

            // Every other failure records its message and the store's last specific error, then
            // alerts the user; the screen stays open after the alert.
            Analytics.LogEvent("Purchase Failed", new Dictionary<string, object>
            {
                { "error", exception.Message },
                { "store_error", Manager.PurchasingManager.GetLastStoreSpecificPurchaseError() }
            });
            // The alert's result is ignored and only its errors are logged; AddTo ends the
            // subscription when this component is destroyed.
            Manager.UserDialogManager.RequestAlert(
                    Manager.LocalizeText("generic_error_unexpected_title"),
                    Manager.LocalizeText("generic_error_unexpected_message"),
                    Manager.LocalizeText("ok"))
                .Subscribe(_ => { }, Debug.LogException)
                .AddTo(this);
        }

        private void OpenTermsAndConditions()
        {
            // The URL opens only through the parent gate's first callback; the second callback is
            // null.
            Manager.GoTroughParentGate(() => Application.OpenURL(termsAndConditionsUrl), null);
        }

        private void Close()
        {
            Unsubscribe();
            Complete(new ChoosePlanViewScreenCompletion(NextAction.Close, null));
        }

        private void Back()
        {
            Unsubscribe();
            Complete(new ChoosePlanViewScreenCompletion(NextAction.Back, null));
        }

        /// <summary>
        /// Copies only the fields the screen shows for a one-time purchase.
        /// </summary>
        private static NonConsumableIAPViewData ToNonConsumableViewData(IapProduct product)
        {
            return new NonConsumableIAPViewData
            {
                planCode = product.planCode,
                localizedPriceString = product.localizedPriceString,
                localizedPrice = product.localizedPrice,
                isoCurrencyCode = product.isoCurrencyCode
            };
        }

        /// <summary>
        /// Copies the plan and trial intervals and the discount, which the plan options use for
        /// their titles and badges.
        /// </summary>
        private static SubscriptionPlanViewData ToSubscriptionPlanViewData(IapProduct product)
        {
            return new SubscriptionPlanViewData
            {
                planCode = product.planCode,
                planIntervalUnit = product.planIntervalUnit,
                planIntervalLength = product.planIntervalLength,
                trialIntervalUnit = product.trialIntervalUnit,
                trialIntervalLength = product.trialIntervalLength,
                localizedPriceString = product.localizedPriceString,
                localizedPrice = product.localizedPrice,
                isoCurrencyCode = product.isoCurrencyCode,
                discountPercent = product.discountPercent
            };
        }
    }
}
