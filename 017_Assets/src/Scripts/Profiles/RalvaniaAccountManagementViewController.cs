/*
 * Connects an account panel to the app's session. Initialize uses the session and settings to
 * decide whether to offer logout and delete-account, and fetches the email for their labels.
 * Logout runs a dialog-driven logout, then requires internet to create a stub user and open the
 * login menu. A successful login leads to the game or the purchase menu; a failed login, or any
 * error, reloads the intro scene. Delete account opens the backend's deletion page and quits. The
 * click handlers rely on tellaRelManager, which Initialize sets.
 */
using System;
using UniRx;
using UnityEngine;
using TellaRel.Backend;
using Ralvania.Profiles;
using Cysharp.Threading.Tasks;
using TalreLin.Views.Spinners;
using TellaRel;
using TellaRel.Login;
using TellaRel.Runtime.Login.Utilities;
using UnityEngine.SceneManagement;
using TellaRel.UserDialogSystem;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace TellaRel.Profiles.View
{
    public class RalvaniaAccountManagementViewController : MonoBehaviour
    {
        [SerializeField] RalvaniaAccountManagementView view;
        [SerializeField] UserDialogManager userDialog;
        /// <summary>
        /// When set, both buttons are turned off regardless of settings.
        /// </summary>
        [SerializeField] bool isQuickProfileSelectMenu = false;

        public event Action OnLogout;

        TellaRelManager tellaRelManager;

        /// <summary>
        /// Cached by Initialize for Logout; it stays empty for stub users and when there are no
        /// profiles.
        /// </summary>
        private string email = string.Empty;
        /// <summary>
        /// Each of these properties is looked up again from the TellaRel table on every read.
        /// </summary>
        private string AfterLogoutRequireInternet => Localize("not_connected_to_internet");
        private string AfterLogoutRequireInternetMessage => Localize("verify_internet_connection");
        private string TryAgain => Localize("retry");
        private string QuitApp => Localize("quit_app");
        private const string TableReference = "TellaRel";

        private IDisposable logoutAttempt;

        void Start()
        {
            if (userDialog == null)
            {
                userDialog = FindObjectOfType<UserDialogManager>();
            }

            view.OnLogoutClick += OnLogoutClick;
            view.OnDeleteAccountClick += OnDeleteAccountClick;
        }

        /// <summary>
        /// Stub users never get either button. With no profiles the view hides its buttons anyway,
        /// so no email is fetched. Otherwise the view is initialized only after the email request
        /// delivers a value.
        /// </summary>
        public void Initialize(int numberOfRegisteredProfiles)
        {
            tellaRelManager = TellaRelManager.Instance;
            if(tellaRelManager.Session.Data.IsStubUser)
            {
                view.InitializeButtons("", numberOfRegisteredProfiles, false, false);
            }
            else if(numberOfRegisteredProfiles == 0)
            {
                view.InitializeButtons("", numberOfRegisteredProfiles, 
                    tellaRelManager.Settings.LogoutEnabled && !isQuickProfileSelectMenu, 
                    tellaRelManager.Settings.DeleteAccountEnabled && !isQuickProfileSelectMenu);
            }
            else
            {
                tellaRelManager.Service.GetEmail()
                    .Subscribe(email =>
                    {
                        // Cached here so a later logout passes the same email to the logout
                        // dialog.
                        this.email = email;
                        view.InitializeButtons(email, numberOfRegisteredProfiles, 
                            tellaRelManager.Settings.LogoutEnabled && !isQuickProfileSelectMenu, 
                            tellaRelManager.Settings.DeleteAccountEnabled && !isQuickProfileSelectMenu);
                    }).AddTo(this);
            }
        }

        private void OnLogoutClick()
        {
            Logout().Forget();
        }
        /// <summary>
        /// Only cancellation is caught and logged; AfterLogout runs only after the dialog logout
        /// completes.
        /// </summary>
        private async UniTask Logout()
        {
            try
            {
                await tellaRelManager.LoginAccessController.LogoutWithUserDialog(
                    tellaRelManager.UserDialogManager,
                    email,
                    1,
                    true,
                    this.GetCancellationTokenOnDestroy());

                await AfterLogout();
            }
            catch (OperationCanceledException cancelled)
            {
                Debug.Log(cancelled.Message);
            }
        }

        /// <summary>
        /// Looks up the key in the TellaRel string table for the active locale.
        /// </summary>
        public static string Localize(string key)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, key);
        }

        private async UniTask AfterLogout()
        {
            Debug.Log("AfterLogout");

            // Without internet the user can retry or quit. Retry calls AfterLogout again without
            // awaiting it; quitting, or a cancelled dialog, closes the application.
            if (!tellaRelManager.IsInternetReachable)
            {
                Debug.LogError("Unable to continue with stub user creation without internet.");

                var result = await userDialog.RequestChoice(
                    AfterLogoutRequireInternet,
                    AfterLogoutRequireInternetMessage,
                    TryAgain, QuitApp)
                    .ToUniTask(true, this.GetCancellationTokenOnDestroy())
                    .SuppressCancellationThrow();

                if (result.IsCanceled == false && result.Result)
                {
                    AfterLogout().Forget();
                }
                else
                {
                    Application.Quit();
                }
                return;
            }

            SpinnerView spinnerView = TellaRelManager.Instance.Spinner;
            try
            {
                // Shown with this component as owner while the stub user is created; the catch
                // hides it when a step fails.
                spinnerView.SetVisible(true, this);
                await tellaRelManager.LoginService.CreateStubUser(this.GetCancellationTokenOnDestroy());
                spinnerView.SetVisible(false, this);
                await tellaRelManager.GoToTellaRelLoginMenu(
                    LoginScreenLaunchData.Actions.ChooseSignupLoginOrSkip,
                    skipSharedLogin: false,
                    skipWebLogin: false,
                    onLoginSuccess: () =>
                    {
                        // After login, game access decides between the game and the purchase menu.
                        if (tellaRelManager.AccessService.HasAccessToGame)
                        {
                            tellaRelManager.GoToGame().Forget();
                        }
                        else
                        {
                            Debug.Log("No access to game. Going to Purchase Menu.");
                            tellaRelManager.GoToPurchaseMenu("No access to game after logout");
                        }
                    },
                    onLoginFailed: () =>
                    {
                        Debug.LogError("Login cancelled or failed");
                        // A failed or cancelled login goes back to the intro scene.
                        SceneTransitioner.Start(async (token, progress) =>
                        {
                            SceneManager.LoadSceneAsync("TellaRelIntro");
                        });

                    }
                );
            }
            catch (Exception ex)
            {
                // Any exception from stub creation or navigation is logged, hides the spinner and
                // reloads the intro scene.
                Debug.LogError(ex);
                spinnerView.SetVisible(false, this);
                SceneTransitioner.Start(async (token, progress) =>
                {
                    SceneManager.LoadSceneAsync("TellaRelIntro");
                });
            }
        }

        /// <summary>
        /// Opens the configured deletion page in the system browser, then quits at once.
        /// </summary>
        private void OnDeleteAccountClick()
        {
            Application.OpenURL(tellaRelManager.BackendSettings.DeleteAccountEndpoint);
            Application.Quit();
        }

        private void OnBrowserClosed()
        {
            // Fetches the email again; a failure forces a logout.
            tellaRelManager.Service.GetEmail()
               .Subscribe(
                   OnAuthenticationSuccess,
                   OnAuthenticationFailed)
               .AddTo(this);
        }

        private void OnAuthenticationSuccess(string email)
        {
        }

        private void OnAuthenticationFailed(Exception e)
        {
            // A 401 and any other error both force a logout with the spinner; only the log message
            // differs.
            if (e is UniRx.WebRequestErrorException e2 && e2.StatusCode == 401)
            {
                Debug.Log("RalvaniaAccountManagementViewController account was deleted");
                ForceLogoutWithSpinner();
            }
            else
            {
                // Assuming token is invalid for any reason
                Debug.Log("RalvaniaAccountManagementViewController unexpected error");
                ForceLogoutWithSpinner();
            }
        }

        private async UniTask ForceLogoutWithSpinner()
        {
            // Logs out using the shared spinner; the call is cancelled if this component is
            // destroyed.
            await tellaRelManager.LoginAccessController.LogoutWithSpinner(
                TellaRelManager.Instance.Spinner,
                this.GetCancellationTokenOnDestroy(),
                true);
        }

        private void OnDestroy()
        {
            // Detaches the view events subscribed in Start and disposes logoutAttempt if it is
            // set.
            view.OnLogoutClick -= OnLogoutClick;
            view.OnDeleteAccountClick -= OnDeleteAccountClick;

            logoutAttempt?.Dispose();
        }
    }
}
