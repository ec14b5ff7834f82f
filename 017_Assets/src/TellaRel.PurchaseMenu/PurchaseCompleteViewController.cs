/*
 * Runs the purchase complete screen. Initialize sets the button layout, each launch reads the
 * purchased product type and logs a page view, and any button ends the screen with the matching
 * next action.
 */
using TellaRel.Service;
using static TellaRel.PurchaseMenu.PurchaseCompleteViewScreenCompletion;

namespace TellaRel.PurchaseMenu
{
    public class PurchaseCompleteViewController : ScreenController<PurchaseCompleteView>
    {
        public void Initialize(bool showCrossButton, bool askForAccount)
        {
            Screen.Initialize(showCrossButton, askForAccount);
        }

        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            // Launch data of another type, or none at all, counts as a subscription, so the
            // learning apps button shows.
            var launchData = screenLaunchData as PurchaseCompleteViewLaunchData;
            Screen.SetOneTimePurchase(launchData != null && launchData.productType == IAPProductType.NonConsumable);
            // Logged on every launch, relaunches included.
            Analytics.LogEvent("Show Purchase Complete Page");

            // Removing before adding keeps each handler registered once.
            Unsubscribe();
            Subscribe();
        }

        private void Subscribe()
        {
            Screen.OnClose += Close;
            Screen.OnStartPlaying += StartPlaying;
            Screen.OnLogin += Login;
            Screen.OnSignup += Signup;
            Screen.OnViewLearningApps += ViewLearningApps;
        }

        private void Unsubscribe()
        {
            Screen.OnClose -= Close;
            Screen.OnStartPlaying -= StartPlaying;
            Screen.OnLogin -= Login;
            Screen.OnSignup -= Signup;
            Screen.OnViewLearningApps -= ViewLearningApps;
        }

        private void Close() => Finish(NextAction.Close);

        private void StartPlaying() => Finish(NextAction.StartPlaying);

        private void Login() => Finish(NextAction.Login);

        private void Signup() => Finish(NextAction.Signup);

        private void ViewLearningApps() => Finish(NextAction.ViewLearningApps);

        private void Finish(NextAction next)
        {
            // Handlers are removed before completing, so taps after the result do nothing.
            Unsubscribe();
            Complete(new PurchaseCompleteViewScreenCompletion(next));
        }
    }
}
