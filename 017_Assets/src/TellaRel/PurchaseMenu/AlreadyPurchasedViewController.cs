/*
 * Runs a purchase restore as soon as the screen launches, then decides where the flow goes next.
 * Launch keeps the screen invisible and non-interactive while AlreadyPurchasedSelectedAsync awaits
 * the restore. A successful restore ends the screen directly. Having nothing to restore, or a
 * failure, leads to EvaluateCanShowAlreadyPurchaseView, which either reveals the screen and wires
 * its button events or goes straight to login. Every path ends in Complete with one NextAction,
 * which tells the caller what to do next.
 */
using Cysharp.Threading.Tasks;
using TellaRel.UserDialogSystem;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static TellaRel.PurchaseMenu.AlreadyPurchasedViewScreenCompletion;

namespace TellaRel.PurchaseMenu
{
    public class AlreadyPurchasedViewController : ScreenController<AlreadyPurchasedView>
    {
        public void Initialize(List<AppIcon> icons, bool showCrossButton, string bundleId)
        {
            Screen.Initialize(icons, showCrossButton, bundleId);
        }

        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            // The screen stays hidden and ignores input until the restore outcome is known; only
            // ShowAlreadyPurchasedView makes it visible again.
            Screen.CanvasGroup.alpha = 0;
            Screen.CanvasGroup.interactable = false;

            // Fire-and-forget: Launch returns at once and the async flow calls Complete on its
            // own, handling restore errors internally.
            AlreadyPurchasedSelectedAsync().Forget();
        }

        private async UniTask AlreadyPurchasedSelectedAsync()
        {
            Analytics.LogEvent("Restore Purchase");

            // The spinner is keyed to this controller and is hidden on each path below before any
            // navigation or alert.
            Manager.Spinner.SetVisible(true, this);
            try
            {
                var purchase = await Manager.PurchasingManager.RestorePurchases().ToUniTask(true);

                var eventParams = new Dictionary<string, object>
                {
                    { "non_consumable_product_code", purchase.planCode },
                    { "non_consumable_price", purchase.localizedPrice },
                    { "non_consumable_currency", purchase.isoCurrencyCode }
                };
                Analytics.LogEvent("Restored Purchase Successfully", eventParams);
                Debug.Log("RestorePurchaseComplete : " + purchase.planCode);

                Manager.Spinner.SetVisible(false, this);
                Manager.PurchasingManager.SaveReceiptToBackend();

                // A logged-in user who is not a stub already has an account, so the screen just
                // closes. Anyone else, including a logged-in stub user, is sent on to login or
                // signup.
                if (Manager.LoginAccessController.LoggedIn && !Manager.Session.Data.IsStubUser)
                {
                    Close();
                }
                else
                {
                    CompleteAndGoToLoginOrSignup();
                }
            }
            catch (NoPurchasesToRestoreException)
            {
                // Nothing to restore is an expected outcome, so no failure alert is shown. This
                // catch must stay above the general Exception catch, or it would never be reached.
                Analytics.LogEvent("No Purchases to Restore");
                Manager.Spinner.SetVisible(false, this);
                EvaluateCanShowAlreadyPurchaseView();
            }
            catch (Exception e)
            {
                Debug.Log("Missed!");
                Manager.Spinner.SetVisible(false, this);
                Analytics.LogEvent("Restore Purchase Failure");

                Debug.LogException(e);
                // If the alert itself throws, the error is logged and the flow still reaches
                // EvaluateCanShowAlreadyPurchaseView.
                try
                {
                    await Manager.UserDialogManager.RequestAlert(Manager.LocalizeText("failed_restoring_purchases"), Manager.LocalizeText("cancel"));
                    EvaluateCanShowAlreadyPurchaseView();
                }
                catch (Exception ex)
                {
                    Debug.LogException(new Exception("RestorePurchasesError:" + ex));
                    EvaluateCanShowAlreadyPurchaseView();
                }
            }
        }

        private void EvaluateCanShowAlreadyPurchaseView()
        {
            // A settings flag chooses between revealing this screen with its reinstall
            // instructions and skipping straight to login.
            if (Manager.Settings.LegacyAppsInstallInstructions.ShowInstructionsOnRestorePurchases)
            {
                ShowAlreadyPurchasedView();
            }
            else
            {
                GoToLogin();
            }
        }

        private void ShowAlreadyPurchasedView()
        {
            // Unsubscribing first keeps each handler attached only once, even if this runs more
            // than once. Removing a handler that was never added does nothing.
            Unsubscribe();
            Subscribe();

            Screen.CanvasGroup.alpha = 1;
            Screen.CanvasGroup.interactable = true;
        }

        private void Subscribe()
        {
            Screen.OnClose += Close;
            Screen.OnLogin += GoToLogin;
            Screen.OnReinstallInstructions += OnReinstallInstructions;
            Screen.OnContactSupport += OnContactSupport;
            Screen.OnBack += OnBack;
        }

        private void Unsubscribe()
        {
            Screen.OnClose -= Close;
            Screen.OnLogin -= GoToLogin;
            Screen.OnReinstallInstructions -= OnReinstallInstructions;
            Screen.OnContactSupport -= OnContactSupport;
            Screen.OnBack -= OnBack;
        }

        private void OnReinstallInstructions()
        {
            // After the parent gate, opens the platform's help page in the current language. The
            // editor takes the iOS branch, and other platforms only log an error.
            Manager.GoTroughParentGate(() =>
            {
                if(Application.platform == RuntimePlatform.IPhonePlayer || Application.isEditor)
                {
                    Application.OpenURL($"https://support.apple.com/{LocalizationUtility.GetItunesLanguageCodeForSelectedLocale()}/HT211841");
                    return;
                }
                if(Application.platform == RuntimePlatform.Android)
                {
                    Application.OpenURL($"https://support.google.com/googleplay/answer/113410?hl={LocalizationUtility.GetApplicationLanguageCode()}");
                    return;
                }
                Debug.LogError("no help for current platform");
            }, null);
        }

        private void OnContactSupport()
        {
            Manager.GoTroughParentGate(() =>
            {
                Application.OpenURL($"https://support.familyapp.example/hc/{LocalizationUtility.GetApplicationLanguageCode()}");
            }, null);
        }

        /// <summary>
        /// Each of these four methods ends the screen with one NextAction. GoToLogin is also the
        /// fallback when the instructions screen is turned off.
        /// </summary>
        private void GoToLogin()
        {
            Complete(new AlreadyPurchasedViewScreenCompletion(NextAction.GoToLogin));
        }

        private void CompleteAndGoToLoginOrSignup()
        {
            Complete(new AlreadyPurchasedViewScreenCompletion(NextAction.CompleteAndGoToLoginOrSignup));
        }

        private void Close()
        {
            Complete(new AlreadyPurchasedViewScreenCompletion(NextAction.Close));
        }

        private void OnBack()
        {
            Complete(new AlreadyPurchasedViewScreenCompletion(NextAction.Back));
        }
    }

}
