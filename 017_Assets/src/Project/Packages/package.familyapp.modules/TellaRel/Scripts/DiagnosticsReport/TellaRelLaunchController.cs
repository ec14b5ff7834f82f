/*
 * Runs the app launch as a linear state machine on a MonoBehaviour. Start shows the spinner and
 * enters Initialize. Each state's handler calls Next to move to the following enum value, calls
 * RetryCurrentState to rerun itself, or hands control to a login, internet-gate, student pass or
 * purchase flow, passing Next or RetryCurrentState as callbacks. In order, the states wait for
 * manager initialization, run a one-time patch, make sure a real or stub user is logged in,
 * refresh an expired session, handle pending student pass work, check game access and launch. The
 * only state is currentState plus the static firstRun flag.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using TellaRel.DeepLink;
using TellaRel.Login;
using TellaRel.SharedLibraries.UI.StudentPass;
using TellaRel.UserDialogSystem;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using Ralvania.Profiles.Synchronization.CloudStorage;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;

namespace TellaRel
{
    public class TellaRelLaunchController : MonoBehaviour
    {
        private TellaRelManager manager;

        /// <summary>
        /// Set before each run, so Next and RetryCurrentState always work relative to the state
        /// currently being handled.
        /// </summary>
        private State currentState;

        private void Start()
        {
            manager = TellaRelManager.Instance;
            manager.Spinner.SetVisible(true, this);
            Launch();
        }

        private void Launch()
        {
            LaunchFromState(State.Initialize);
        }

        private void Next()
        {
            // Relies on the enum's declaration order, so inserting a member changes what each
            // state leads to. A value past ReadyToLaunchApp matches no switch case, and RunState
            // would only log it.
            State nextState = currentState + 1;
            LaunchFromState(nextState);
        }

        private void RetryCurrentState() => LaunchFromState(currentState);

        private void LaunchFromState(State state)
        {
            currentState = state;
            // RunState is not awaited: this returns at once and the handler continues
            // asynchronously. Callbacks handed to other flows can therefore re-enter here at any
            // later time.
            RunState().Forget();
        }

        private enum State
        {
            Initialize,
            ApplyPatchesAndFixes,
            VerifyLogin,
            VerifySession,
            HandleStudentPass,
            VerifyAppAccess,
            ReadyToLaunchApp,
        }

        /// <summary>
        /// Static, so it is shared by every instance of this controller. The patch step therefore
        /// runs at most once while the class stays loaded, even if the launch scene is entered
        /// again.
        /// </summary>
        private static bool firstRun = true;
        private async UniTask RunState()
        {
            Debug.Log("RunState -> " + currentState.ToString());
            switch (currentState)
            {
                case State.Initialize:
                    // Polls once per player loop until the manager reports it is initialized.
                    await UniTask.WaitUntil(() => manager.Initialized);
                    Next();
                    break;
                case State.ApplyPatchesAndFixes:
                    await ApplyPatchesAndFixes();
                    break;
                case State.VerifyLogin:
                    await VerifyLogin();
                    break;
                case State.VerifySession:
                    await VerifySession();
                    break;
                case State.HandleStudentPass:
                    await HandleStudentPass();
                    break;
                case State.VerifyAppAccess:
                    await VerifyAppAccess();
                    break;
                case State.ReadyToLaunchApp:
                    LaunchApp();
                    break;
            }
        }

        async UniTask ApplyPatchesAndFixes()
        {
            if (firstRun)
            {
                // Cleared before patching, so a failing patch is not attempted again on a later
                // launch pass.
                firstRun = false;
                try
                {
                    await MissingDeviceSecretPatch.Patch(manager);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    // The patch error is shown to the user before the app is asked to quit.
                    await manager.UserDialogManager.RequestAlert("Migration", "Error: "+ex.Message, "OK").ToUniTask(true);
                    Application.Quit();
                }
            }

            Next();
        }

        private async UniTask VerifyLogin()
        {
            // A launch parameter wipes the shared keystore, then the user is told to restart and
            // the app quits without advancing.
            if (AppInfoUtility.IsLaunchParameterPresent(DeepLinkParameters.DeleteSharedLoginData))
            {
                this.manager.LoginAccessController.ClearSharedKeystore();
                await this.manager.UserDialogManager.RequestAlert("Shared Login Data has been cleared. App restart required.", "ok").ToUniTask(true);
                Application.Quit();
                return;
            }

            if (this.manager.LoginAccessController.LoggedIn)
            {
                // A logged-in stub user is swapped for a matching shared keystore account when one
                // exists. Example: shared users [A, B] with the current ID B logs in as B and
                // continues. Shared users [A] only opens shared login without web login, and both
                // success and failure continue with Next.
                if (this.manager.Session.Data.IsStubUser)
                {
                    // The backend environment name is passed as text alongside two true flags.
                    SharedLoginUsersList otherSharedUsers = this.manager.LoginAccessController.GetUsersFromSharedKeystore(true, true, this.manager.BackendSettings.BackendEnvironment.ToString());
                    if (otherSharedUsers.users.Length > 0)
                    {
                        SharedLoginUser sharedUserAccount = otherSharedUsers.users.FirstOrDefault(x => x.uuid == this.manager.LoginAccessController.CurrentUserID);
                        if (sharedUserAccount != null)
                        {
                            await LoginWithStubUserFromSharedLogin(sharedUserAccount);
                            this.Next();
                            return;
                        }

                        GoToSharedLoginWithoutWebLogin(onLoginSuccess: Next, onLoginFailedOrSkipped: Next);
                        return;
                    }
                }

                this.Next();
                return;
            }

            // Reached only when nobody is logged in: a stub user is reused from the shared
            // keystore or created before continuing.
            await LoadOrCreateStubUser();

            Next();
        }

        private async UniTask VerifySession()
        {
            if (manager.LoginAccessController.SessionExpired)
            {
                if (!manager.IsInternetReachable)
                {
                    // Offline with an expired session: the internet gate receives
                    // RetryCurrentState, so when it invokes that callback this whole check runs
                    // again.
                    this.manager.InternetGate.EnsureInternetReachable(this.RetryCurrentState, false);
                    return;
                }

                try
                {
                    // The token is cancelled when this component is destroyed, which ends the
                    // refresh if the scene goes away.
                    await manager.LoginAccessController.RefreshSession(this.GetCancellationTokenOnDestroy());
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    // Stub users are sent to stub login, others to regular login. Shared login is
                    // skipped, and a failed or skipped login reruns VerifySession instead of
                    // advancing.
                    LoginScreenLaunchData.Actions destination = manager.LoginAccessController.CurrentUserIsStubUser ? LoginScreenLaunchData.Actions.LogInAsStub : LoginScreenLaunchData.Actions.RegularLoginOnly;
                    GoToLogin(destination: destination, skipSharedLogin: true, skipWebLogin: false, onLoginSuccess: Next, onLoginFailedOrSkipped: RetryCurrentState);
                    return;
                }
            }

            Next();
        }

        private async UniTask LoadOrCreateStubUser()
        {
            Debug.Log("LoadOrCreateStubUser");
            // Takes the first stub user from the shared keystore; FirstOrDefault gives null when
            // the list is empty, which leads to creating a new stub user.
            SharedLoginUser sharedStubUser = manager.LoginAccessController.GetUsersFromSharedKeystore(true, true, manager.BackendSettings.BackendEnvironment.ToString()).stubUsers.FirstOrDefault();
            if (sharedStubUser == null)
            {
                Debug.Log("No stub users found in shared login. We create a new one instead.");
                try
                {
                    await manager.LoginService.CreateStubUser();
                }
                catch (Exception ex)
                {
                    Debug.LogError(nameof(LoadOrCreateStubUser) + ": " + ex);
                    var stubUserErrorMessage = "If the problem persists, please contact support\n" +
                        "https://support.app-help.example\n" +
                        "The app will close now.";
                    // A failed stub creation is fatal: the user sees an alert, then the app quits
                    // and this state does not advance.
                    await manager.UserDialogManager.RequestAlert(manager.LocalizeText("generic_error_unexpected_title"), stubUserErrorMessage, manager.LocalizeText("ok")).ToUniTask(true);
                    UnityEngine.Application.Quit();
                    return;
                }

            }
            else
            {
                Debug.Log("Stub user found in shared login. Try login with the shared stub user.");
                await LoginWithStubUserFromSharedLogin(sharedStubUser);
            }
        }

        private async UniTask LoginWithStubUserFromSharedLogin(SharedLoginUser stubUser)
        {
            Debug.Log("LoginWithStubUserFromSharedLogin");
            try
            {
                // Any login failure here ends the same way as a failed stub creation: alert, then
                // quit.
                await manager.LoginService.LoginWithSharedLoginUser(stubUser);
            }
            catch (Exception ex)
            {
                Debug.LogError(nameof(LoginWithStubUserFromSharedLogin) + ": " + ex);
                var stubUserErrorMessage = "If the problem persists, please contact support\n" +
                    "https://support.app-help.example\n" +
                    "The app will close now.";
                await manager.UserDialogManager.RequestAlert(manager.LocalizeText("generic_error_unexpected_title"), stubUserErrorMessage, manager.LocalizeText("ok")).ToUniTask(true);
                UnityEngine.Application.Quit();
                return;
            }
        }

        private async UniTask HandleStudentPass()
        {
            if (manager.StudentPassController.RedeemingIsPending)
            {
                // Returns without calling Next, so this controller does not advance past
                // HandleStudentPass on this path.
                manager.StudentPassController.OnStudentPassEnrollDeepLinkMatched();
                return;
            }

            if (manager.StudentPassController.LaunchIsPending)
            {
                // Both the signed-in and the not-signed-in outcomes continue with Next.
                manager.StudentPassController.ConfirmStudentPassUserIsSignedIn(this.Next, this.Next);
                return;
            }

            Next();
        }

        private async UniTask VerifyAppAccess()
        {
            // Refresh login after login from shared keystore, in case the user has premium, in which case we want to go straight to the app
            if (manager.IsInternetReachable)
            {
                // Refreshes access data only when online, so the check below sees current rights
                // after a shared-keystore login.
                await manager.LoginService.RefreshLogin();
            }

            // && binds tighter than ||, so this continues when access is granted now, or when
            // offline and access was held at the last online check. Example: online without access
            // leads to the purchase menu; offline with hadAccessToGameLastTimeOnline true
            // continues.
            if (manager.AccessService.HasAccessToGame || !manager.IsInternetReachable && manager.Session.Data.hadAccessToGameLastTimeOnline)
            {
                Next();
                return;
            }

            // No Next here: the launch stops and the purchase menu takes over.
            manager.GoToPurchaseMenu("No access to game on app launch");
        }

        private void LaunchApp()
        {
            // The launch counter is incremented and saved before leaving the launch flow.
            manager.Session.Data.sessionCount++;
            manager.Session.Save();

            manager.GoToGameOrAppsHub();
        }

        void GoToSharedLoginWithoutWebLogin(Action onLoginSuccess, Action onLoginFailedOrSkipped)
        {
            Debug.Log("GoToSharedLoginWithoutWebLogin");
            GoToLogin(destination: LoginScreenLaunchData.Actions.SharedLoginOnly, skipSharedLogin: false, skipWebLogin: true, onLoginSuccess: onLoginSuccess, onLoginFailedOrSkipped: onLoginFailedOrSkipped);
        }

        void GoToLogin(LoginScreenLaunchData.Actions destination, bool skipSharedLogin, bool skipWebLogin, Action onLoginSuccess, Action onLoginFailedOrSkipped)
        {
            // Not awaited: the login menu runs on its own and resumes this machine only through
            // the given callbacks.
            manager.GoToTellaRelLoginMenu(destination, skipSharedLogin, skipWebLogin, onLoginSuccess, onLoginFailedOrSkipped).Forget();
        }

        private void OnDestroy()
        {
            // Hides the spinner registered under this owner in Start.
            manager.Spinner.SetVisible(false, this);
        }
    }
}
