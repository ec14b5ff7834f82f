/*
 * Links the selling-points view to the purchase flow. Initialize passes the cross-button, price
 * and bundle settings to the view. Each Launch may swap in the signed-in user's email, then
 * rewires the view events so each button completes the screen with a NextAction.
 */
using TellaRel.UserDialogSystem;
using UniRx;
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    public class SellingPointsViewController : ScreenController<SellingPointsView>
    {
        public void Initialize(bool showCrossButton, string localizedFreePriceString, string bundleId)
        {
            Screen.ShowCrossButton(showCrossButton);
            Screen.Initialize(localizedFreePriceString, bundleId);           
        }

        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            // The email is fetched only for logged-in users who aren't stub users, and it fills
            // the button when the request emits.
            if (Manager.LoginAccessController.LoggedIn && !Manager.Session.Data.IsStubUser)
            {
                Manager.Service.GetEmail().Subscribe(email =>
                    {
                        Screen.InitializeButtonWithEmail(email);
                    })
                    .AddTo(this);
            }

            // This screen is launched again after Back, so handlers are removed before they are
            // added to avoid calling them twice.
            Unsubscribe();
            Subscribe();
        }

        private void Subscribe()
        {
            Screen.OnContinue += Continue;
            Screen.OnClose += Close;
            Screen.OnAlreadyPurchasedSelected += GoToAlreadyPurchasedView;
        }

        private void Unsubscribe()
        {
            Screen.OnContinue -= Continue;
            Screen.OnClose -= Close;
            Screen.OnAlreadyPurchasedSelected -= GoToAlreadyPurchasedView;
        }

        private void Continue()
        {
            Complete(new SellingPointsViewScreenCompletion(SellingPointsViewScreenCompletion.NextAction.Continue));
        }

        private void Close()
        {
            Complete(new SellingPointsViewScreenCompletion(SellingPointsViewScreenCompletion.NextAction.Close));
        }

        private void GoToAlreadyPurchasedView()
        {
            Complete(new SellingPointsViewScreenCompletion(SellingPointsViewScreenCompletion.NextAction.GoToAlreadyPurchasedView));
        }
    }
}
