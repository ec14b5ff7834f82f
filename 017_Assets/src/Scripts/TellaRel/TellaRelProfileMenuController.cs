/*
 * Scene controller that starts with a parent gate. Once the gate is passed, logged-in non-stub
 * users get the profile screen. Everyone else gets the login menu, where success opens the profile
 * menu and skipping returns to the game. The second callback given to the gate also returns to the
 * game. The profile screen's result decides between the intro, after a logout, and the game.
 */
using System;
using Cysharp.Threading.Tasks;
using TellaRel;
using TellaRel.Gate;
using TellaRel.GameProfiles;
using TellaRel.Login;
using UnityEngine;

namespace TellaRel
{
    public class TellaRelProfileMenuController : MonoBehaviour
    {
        private TellaRelManager manager;

        [SerializeField]
        protected ScreenController loadingScreen;

        [SerializeField]
        protected ScreenController gameProfileScreen;

        protected void Start()
        {
            manager = TellaRelManager.Instance;
            manager.Analytics.LogEvent("Reach In-game Parent Gate Screen");
            manager.GoTroughParentGate(AfterParentGate, () => manager.GoToGame().Forget());
        }

        // Called after parent gate has been solved
        private void AfterParentGate()
        {
            Debug.Log("AfterParentGate");
            // Stub users are handled like logged-out users and are sent to the login menu.
            if (manager.LoginAccessController.LoggedIn && !manager.Session.Data.IsStubUser)
            {
                LaunchProfileMenu().Forget();
            }
            else
            {
                manager.GoToTellaRelLoginMenu(LoginScreenLaunchData.Actions.ChooseSignupLoginOrSkip, false, false, OnLoginSuccess, OnLoginSkipped).Forget();
            }
        }

        protected async UniTask LaunchProfileMenu()
        {
            manager.Analytics.LogEvent("Reach Profile Screen");
            Debug.Log("LaunchProfileMenu");
            // Allows any screen orientation before the profile screen is shown.
            await ScreenOrientationUtility.AllowAny();

            // Waits for the first completion value from the profile screen, read as a
            // ProfileScreenCompletion.
            var completion = await this.gameProfileScreen.Launch(this.manager, null).ToUniTask(true) as ProfileScreenCompletion;
            if (completion.DidLogOut)
            {
                manager.GoToTellaRelIntro();
            }
            else
            {
                manager.GoToGame().Forget();
            }
        }

        private void OnLoginSuccess()
        {
            Debug.Log("TellaRelProfileMenuController.OnLoginSuccess");
            manager.GoToProfileMenu();
        }

        private void OnLoginSkipped()
        {
            Debug.Log("TellaRelProfileMenuController.OnLoginSkipped");
            manager.GoToGame().Forget();
        }
    }
}
