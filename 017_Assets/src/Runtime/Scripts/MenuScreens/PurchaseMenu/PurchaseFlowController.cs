/*
 * Runs the multi-screen purchase flow. Launch checks connectivity, shows the spinner and
 * initializes in-app products. On success, InitalizeViewsAsync sets up every child view controller
 * and opens the selling-points screen. Each Show method awaits one child screen, casts its
 * completion and switches on NextAction to pick the next screen. Terminal actions call Complete
 * with a PurchaseScreenCompletion destination. The fields hasFreeTrail and subscriptionOnly are
 * set in InitalizeViewsAsync before any screen appears, and LogEvent and ExitPurchaseMenu read
 * them afterwards.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using TellaRel.Service;
using TellaRel.UserDialogSystem;
using UniRx;
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    public class PurchaseFlowController : ScreenController
    {
        [SerializeField] private SellingPointsViewController sellingPointsViewController = default;
        [SerializeField] private FeatureComparisonViewController featureComparisonViewController = default;
        [SerializeField] private ChoosePlanViewController choosePlanViewController = default;
        [SerializeField] private PushNotificationViewController pushNotificationViewController = default;
        [SerializeField] private AlreadyPurchasedViewController alreadyPurchasedViewController = default;
        [SerializeField] private PurchaseCompleteViewController purchaseCompleteViewController = default;
        [SerializeField] private LearningAppsViewController learningAppsViewController = default;
        /// <summary>
        /// These icons are passed to both the feature-comparison and the already-purchased
        /// controllers.
        /// </summary>
        [SerializeField] private List<AppIcon> Icons = default;

        /// <summary>
        /// True when at least one product has a trial interval longer than zero; every analytics
        /// event sends it as trial_available.
        /// </summary>
        private bool hasFreeTrail;
        /// <summary>
        /// True only for an exact bundle id match; it makes ExitPurchaseMenu return to the
        /// launchpad instead of the game.
        /// </summary>
        private bool subscriptionOnly;

        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            // Launch data of any other type throws InvalidCastException here.
            var launchData = (PurchaseFlowLaunchData)screenLaunchData;

            if (Manager.IsInternetReachable)
            {
                // The spinner is registered with this controller as its owner and hidden again at
                // the end of InitalizeViewsAsync.
                Manager.Spinner.SetVisible(true, this);

                // AddTo(this) disposes the subscription when this component's GameObject is
                // destroyed, so neither callback runs after that.
                Manager.PurchasingManager.Initialize()
                    .Subscribe(products => OnIapProductsInitialized(products, launchData.bundleId), e => OnIapProductsInitializationFailed(e, launchData))
                    .AddTo(this);
            }
            else
            {
                // When offline, no product request is made and only the no-connection popup is
                // shown.
                Manager.InternetGate.ShowNoConnectionPopup(null).AddTo(this);
            }
        }

        private void OnIapProductsInitialized(IEnumerable<IapProduct> products, string bundleId)
        {
            // With an empty product list, the exception is logged and no views are built.
            if (!products.Any())
            {
                Debug.LogException(new Exception("No products found."));
                return;
            }

            InitalizeViewsAsync(products, bundleId).Forget();
        }

        private void OnIapProductsInitializationFailed(Exception e, PurchaseFlowLaunchData launchData)
        {
            Debug.LogException(e);
            Analytics.LogEvent("Subscription Error Initialization failed");

            var title1 = Manager.LocalizeText("generic_error_unexpected_title");
            var message1 = Manager.LocalizeText("purchase_menu_fetch_plans_fail");
            // The emitted bool is treated as the retry choice: true reruns the launch, false
            // leaves the purchase flow.
            Manager.UserDialogManager.RequestChoice(title1, message1, Manager.LocalizeText("retry"),
                Manager.LocalizeText("cancel")).Subscribe(
                retry =>
                {
                    if (retry)
                    {
                        // Retrying repeats the connectivity check and product initialization with
                        // the same launch data, and a second failure returns here, so the user can
                        // retry any number of times.
                        Launch(launchData);
                    }
                    else
                    {
                        // On cancel, users who already have game access go to the game, and
                        // everyone else quits the application.
                        if (Manager.AccessService.HasAccessToGame)
                        {
                            Manager.GoToGame().Forget();
                        }
                        else
                        {
                            Application.Quit();
                        }
                    }
                }
            );
        }

        private async UniTask InitalizeViewsAsync(IEnumerable<IapProduct> products, string bundleId)
        {
            subscriptionOnly = bundleId == "com.ralvania.kids";
            // The cross button shows when freeplay is supported or the bundle is
            // subscription-only; for example, no freeplay on another bundle id hides it.
            var showCrossButton = Manager.Settings.SupportsFreeplay || subscriptionOnly;

            // Only the first product with a trial decides the price text shown on the
            // selling-points button.
            var trialProduct = products.FirstOrDefault(x => x.trialIntervalLength > 0);
            hasFreeTrail = trialProduct != null;

            if (hasFreeTrail)
            {
                var localizedPricingString = LocalizationUtility.GetLocalizedPricingString(trialProduct.isoCurrencyCode, trialProduct.localizedPriceString, trialProduct.localizedPrice);
                sellingPointsViewController.Initialize(showCrossButton, localizedPricingString, bundleId);
            }
            else
            {
                // An empty price string makes the selling-points view use its default continue
                // text instead of the trial text.
                sellingPointsViewController.Initialize(showCrossButton, string.Empty, bundleId);
            }

            featureComparisonViewController.Initialize(Icons, showCrossButton, hasFreeTrail, LogEvent, bundleId);
            choosePlanViewController.Initialize(showCrossButton, hasFreeTrail, products, bundleId);
            // The push-notification view always starts with its cross button hidden, whatever
            // showCrossButton is.
            pushNotificationViewController.Initialize(false);

            alreadyPurchasedViewController.Initialize(Icons, showCrossButton, bundleId);
            purchaseCompleteViewController.Initialize(true, Manager.LoginAccessController.CurrentUserIsStubUser);

            Manager.Spinner.SetVisible(false, this);
            // The spinner is hidden only after all child views are initialized, and then the
            // selling-points screen opens first.
            ShowSellingPointsView().Forget();
        }

        private async UniTaskVoid ShowSellingPointsView()
        {
            LogEvent("Show Value Proposition Page");
            var result = await sellingPointsViewController.Launch(Manager).ToUniTask();

            switch (((SellingPointsViewScreenCompletion)result).Next)
            {
                case SellingPointsViewScreenCompletion.NextAction.Continue:
                    ShowFeatureComparisonView().Forget();
                    break;
                case SellingPointsViewScreenCompletion.NextAction.Close:
                    ExitPurchaseMenu();
                    break;
                case SellingPointsViewScreenCompletion.NextAction.GoToAlreadyPurchasedView:
                    // The back callback brings the user back to the selling-points screen, because
                    // the already-purchased screen can be opened from more than one screen.
                    ShowAlreadyPurchasedView(() =>
                    {
                        ShowSellingPointsView().Forget();
                    }).Forget();
                    break;
            }
        }

        /// <summary>
        /// OnBack runs only for the Back action, so each caller decides where Back leads.
        /// </summary>
        private async UniTaskVoid ShowAlreadyPurchasedView(Action OnBack)
        {
            var result = await alreadyPurchasedViewController.Launch(Manager).ToUniTask();

            switch (((AlreadyPurchasedViewScreenCompletion)result).Next)
            {
                case AlreadyPurchasedViewScreenCompletion.NextAction.GoToLogin:
                    GoToLogin();
                    break;
                case AlreadyPurchasedViewScreenCompletion.NextAction.Close:
                    ExitPurchaseMenu();
                    break;
                case AlreadyPurchasedViewScreenCompletion.NextAction.CompleteAndGoToLoginOrSignup:
                    GoToLoginOrSignup();
                    break;
                case AlreadyPurchasedViewScreenCompletion.NextAction.Back:
                    OnBack();
                    break;
            }
        }

        private async UniTaskVoid ShowFeatureComparisonView()
        {
            LogEvent("Show Feature Comparison Page");
            var result = await featureComparisonViewController.Launch(Manager).ToUniTask();

            switch (((FeatureComparisonViewScreenCompletion)result).Next)
            {
                case FeatureComparisonViewScreenCompletion.NextAction.Continue:
                    ShowChoosePlan().Forget();
                    break;
                case FeatureComparisonViewScreenCompletion.NextAction.Close:
                    ExitPurchaseMenu();
                    break;
                case FeatureComparisonViewScreenCompletion.NextAction.GoToAlreadyPurchasedView:
                    ShowAlreadyPurchasedView(() =>
                        {
                            ShowFeatureComparisonView().Forget();
                        }).Forget();
                    break;
                case FeatureComparisonViewScreenCompletion.NextAction.Back:
                    // Back from feature comparison returns to the selling-points screen.
                    ShowSellingPointsView().Forget();
                    break;
            }
        }

        private async UniTaskVoid ShowChoosePlan()
        {
            LogEvent("Show Pricing Page");
            var result = (ChoosePlanViewScreenCompletion)await choosePlanViewController.Launch(Manager).ToUniTask();

            switch (result.Next)
            {
                case ChoosePlanViewScreenCompletion.NextAction.Continue:
                    // The trial flag is sent as the text "True" or "False" from bool.ToString.
                    LogEvent(
                        "Click Subscription CTA",
                        new Dictionary<string, string>
                        {
                            { "subscription_plan_code", result.PurchasedProduct.planCode },
                            { "trial", (result.PurchasedProduct.trialIntervalLength > 0).ToString() }
                        }
                    );

                    // Stub users go to the purchase-complete screen, which offers login and
                    // signup; other users complete straight to the game, whether or not the bundle
                    // is subscription-only.
                    if (Manager.LoginAccessController.CurrentUserIsStubUser)
                    {
                        ShowPurchaseCompletePlan(result.PurchasedProduct).Forget();
                    }
                    else
                    {
                        CompleteAndGoToGame();
                    }
                    break;
                case ChoosePlanViewScreenCompletion.NextAction.Close:
                    ExitPurchaseMenu();
                    break;
                case ChoosePlanViewScreenCompletion.NextAction.Back:
                    Debug.Log("Back");
                    ShowFeatureComparisonView().Forget();
                    break;
            }
        }

        private async UniTaskVoid ShowPurchaseCompletePlan(IapProduct purchasedProduct)
        {
            // The purchase-complete screen receives the bought product's type through its launch
            // data.
            var data = new PurchaseCompleteViewLaunchData();
            data.productType = purchasedProduct.productType;
            var result = await purchaseCompleteViewController.Launch(Manager, data).ToUniTask();

            switch (((PurchaseCompleteViewScreenCompletion)result).Next)
            {
                case PurchaseCompleteViewScreenCompletion.NextAction.Login:
                    GoToLogin();
                    break;
                case PurchaseCompleteViewScreenCompletion.NextAction.Signup:
                    GoToSignup();
                    break;
                case PurchaseCompleteViewScreenCompletion.NextAction.Close:
                // Close and StartPlaying both leave the flow the same way.
                case PurchaseCompleteViewScreenCompletion.NextAction.StartPlaying:
                    ExitPurchaseMenu();
                    break;
                case PurchaseCompleteViewScreenCompletion.NextAction.ViewLearningApps:
                    // The learning-apps screen returns here with the same product, so the
                    // purchase-complete screen can be shown again.
                    ShowIncludedLearningApps(purchasedProduct).Forget();
                    break;
            }
        }

        private async UniTaskVoid ShowIncludedLearningApps(IapProduct purchasedProduct)
        {
            var result = await learningAppsViewController.Launch(Manager).ToUniTask();
            var action = ((LearningAppsViewScreenCompletion)result).Next;

            switch (action)
            {
                case LearningAppsViewScreenCompletion.NextAction.Continue:
                case LearningAppsViewScreenCompletion.NextAction.Close:
                    // Continue and Close both go back to the purchase-complete screen.
                    ShowPurchaseCompletePlan(purchasedProduct).Forget();
                    break;
            }
        }

        /// <summary>
        /// Subscription-only bundles go back to the launchpad; all others go to the game.
        /// </summary>
        private void ExitPurchaseMenu()
        {
            if (subscriptionOnly)
            {
                CloseAndGoToLaunchpad();
            }
            else
            {
                CompleteAndGoToGame();
            }
        }

        private void CloseAndGoToLaunchpad()
        {
            // Each of these methods ends the flow by completing with one destination, which the
            // launchpad receives as its result.
            Complete(new PurchaseScreenCompletion(PurchaseScreenCompletion.Destinations.Launchpad));
        }

        private void CompleteAndGoToGame()
        {
            Complete(new PurchaseScreenCompletion(PurchaseScreenCompletion.Destinations.Game));
        }

        private void GoToLogin()
        {
            Complete(new PurchaseScreenCompletion(PurchaseScreenCompletion.Destinations.Login));
        }

        private void GoToSignup()
        {
            Complete(new PurchaseScreenCompletion(PurchaseScreenCompletion.Destinations.Signup));
        }

        private void GoToLoginOrSignup()
        {
            Complete(new PurchaseScreenCompletion(PurchaseScreenCompletion.Destinations.LoginOrSignup));
        }

        /// <summary>
        /// Also passed as a callback to the feature-comparison controller. Before
        /// InitalizeViewsAsync runs, trial_available is false.
        /// </summary>
        private void LogEvent(string eventName, Dictionary<string, string> properties = null)
        {
            var properties2 = new Dictionary<string, object>()
            {
                { "Title", Application.productName },
                { "app_name", Manager.Settings.RalvaniaAppName },
                { "position", TellaRelPurchaseController.PurchaseFlowEntryPoint },
                { "trial_available", hasFreeTrail }
            };

            if (properties != null)
            {
                // The indexer is used instead of Add, so a caller key that matches a base key
                // replaces the base value instead of throwing.
                foreach (var keys in properties)
                {
                    properties2[keys.Key] = keys.Value;
                }
            }

            Analytics.LogEvent(eventName, properties2);
        }

        /// <summary>
        /// Carries the bundle id that Launch passes on to the product callbacks and the view setup.
        /// </summary>
        public class PurchaseFlowLaunchData : ScreenLaunchData
        {
            public string bundleId;

            public PurchaseFlowLaunchData(string bundleId) 
            {
                this.bundleId = bundleId;
            }
        }

    }
}
