/*
 * Start captures the manager singleton and launches the flow with the app's own bundle id. The
 * awaited result is cast to PurchaseScreenCompletion and switched on its destination. Login and
 * signup destinations hand over to the login menu, whose success callback sends a user with access
 * to the game or apps hub and anyone else back to the purchase menu.
 */
using Cysharp.Threading.Tasks;
using TellaRel.Login;
using UnityEngine;
using static TellaRel.PurchaseMenu.PurchaseScreenCompletion;

namespace TellaRel.PurchaseMenu
{
    // Root of the TellaRelPurchaseMenu scene: runs the purchase flow, then goes where it ends.
    public class TellaRelPurchaseController : MonoBehaviour
    {
        // Where the paywall was opened from, for analytics; set before the scene loads.
        public static string PurchaseFlowEntryPoint { get; set; }

        [SerializeField] private PurchaseFlowController purchaseFlowController = default;

        private TellaRelManager manager;

        private void Start()
        {
            manager = TellaRelManager.Instance;
            Launch().Forget();
        }

        private async UniTaskVoid Launch()
        {
            var launchData = new PurchaseFlowController.PurchaseFlowLaunchData(Application.identifier);
            // The cast throws if the flow completes with another completion type.
            var result = (PurchaseScreenCompletion)await purchaseFlowController.Launch(manager, launchData).ToUniTask();

            switch (result.Destination)
            {
                case Destinations.Game:
                    manager.GoToGame().Forget();
                    break;
                case Destinations.Launchpad:
                    manager.GoToLaunchpadMenu();
                    break;
                case Destinations.Login:
                    GoToLoginMenu(LoginScreenLaunchData.Actions.Login);
                    break;
                case Destinations.Signup:
                    GoToLoginMenu(LoginScreenLaunchData.Actions.Signup);
                    break;
                case Destinations.LoginOrSignup:
                    GoToLoginMenu(LoginScreenLaunchData.Actions.ChooseSignupLoginOrSkip);
                    break;
            }
        }

        private void GoToLoginMenu(LoginScreenLaunchData.Actions destination)
        {
            // Copied into a local, so the login menu's back callback reopens the purchase menu
            // with the entry point as it was when the menu opened.
            var entryPoint = PurchaseFlowEntryPoint;
            manager.GoToTellaRelLoginMenu(destination, false, false, OnLoggedIn, () => manager.GoToPurchaseMenu(entryPoint)).Forget();
        }

        private void OnLoggedIn()
        {
            // A user who still lacks access after logging in is sent back to the purchase menu
            // with the entry point as it is now.
            if (manager.AccessService.HasAccessToGame)
            {
                manager.GoToGameOrAppsHub();
            }
            else
            {
                manager.GoToPurchaseMenu(PurchaseFlowEntryPoint);
            }
        }
    }
}
