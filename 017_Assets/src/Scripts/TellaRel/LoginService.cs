/*
 * Runs every login path of the app. Each public entry checks its preconditions, records the action
 * and source labels in shared fields for analytics, and shows the spinner. It then obtains a token
 * and hands it to ContinueLogin. ContinueLogin stores the token, fetches user data, syncs profiles
 * for non-stub users, updates the shared keystore, checks game access and logs success. Any
 * failure goes to HandleFailedLogin, which logs out, alerts the user, and then either reruns the
 * entry point through a callback or rethrows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using TellaRel;
using TellaRel.Login;
using TellaRel.UserDialogSystem;
using Newtonsoft.Json;
using Ralvania.OAuth;
using UniRx;
using UnityEngine;

namespace TellaRel
{
    public class LoginService
    {
        private TellaRelManager manager;

        private string authenticationAction;
        private string authenticationSource;

        protected IAnalytics Analytics => this.manager.Analytics;

        public LoginService(TellaRelManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Creates a new stub user and logs in as that user.
        /// </summary>
        /// <param name="cancellationToken">Used to cancel the process if third party login succeeds but logging in to the backend fails.</param>
        /// <param name="bypassLoginCheck">In special cases we might want to allow stub login even if it would bootstrap an already Logged In user. " +
        /// "Usually this is because we have reasons to think, that the user might not be logged out from backend, but we have lost the information on how to access it, " +
        /// "and thus would be forever throwing away the old stub user data and never returning back to it.</param>
        public async UniTask CreateStubUser(CancellationToken cancellationToken = default, bool bypassLoginCheck = false)
        {
            Debug.Log("LoginService.CreateStubUser");
            // Precondition checks throw before the try block, so they skip HandleFailedLogin and
            // no alert is shown. bypassLoginCheck lets a stub user be created while still logged
            // in.
            if (!bypassLoginCheck && manager.LoginAccessController.LoggedIn)
            {
                throw new InvalidLoginOperationException("Can't create stub user if already Logged In. Please Logout first.");
            }

            if (!manager.IsInternetReachable)
            {
                throw new InvalidLoginOperationException("Must have internet to Create Stub User.");
            }

            // The spinner is shown with this service as its owner. The finally block and
            // HandleFailedLogin hide it again.
            manager.Spinner.SetVisible(true, this);
            authenticationAction = "Create Account";
            authenticationSource = "Create Stub User";
            AuthorizationToken stubUserToken = null;
            try
            {
                stubUserToken = await manager.Service.CreateStubUser();
                Debug.Log("New stub user created.");

                await ContinueLogin(stubUserToken, cancellationToken);
            }
            catch (Exception exception)
            {
                // For web request failures, the response body is parsed as a backend error to
                // append its code. The LoginException is thrown inside the inner try so the catch
                // right below passes it on as exposed and retryable. If the deserialization itself
                // throws, that exception goes on instead and is not retried.
                var errorMessage = exception.Message + "   [CreateStubUser] ";
                if (exception is Cysharp.Threading.Tasks.UnityWebRequestException uwre)
                {
                    try
                    {
                        Debug.Log(uwre.Text);
                        var kserror = JsonConvert.DeserializeObject<RalvaniaBackendException>(uwre.Text);
                        if (kserror != null)
                        {
                            errorMessage += "Error #" + kserror.errorCode;
                        }
                        else
                        {
                            errorMessage += uwre.Message;
                        }
                        throw new LoginException(errorMessage, true, true);
                    }
                    catch (Exception e)
                    {
                        // The retry callback reruns the whole method. By then HandleFailedLogin
                        // has logged out, so the LoggedIn check passes.
                        await HandleFailedLogin("CreateStubUser", e, async () => await CreateStubUser(cancellationToken, bypassLoginCheck));
                    }
                   
                }
                else
                {
                    await HandleFailedLogin("CreateStubUser", exception, async () => await CreateStubUser(cancellationToken, bypassLoginCheck));
                }

            }
            finally
            {
                manager.Spinner.SetVisible(false, this);
            }
        }

        /// <summary>
        /// Logs in using a shared login user from SharedKeystore
        /// </summary>
        /// <param name="sharedLoginUser">Shared Login User to use as login source.</param>
        /// <param name="cancellationToken">Used to cancel the process if third party login succeeds but logging in to the backend fails.</param>
        public async UniTask LoginWithSharedLoginUser(SharedLoginUser sharedLoginUser, CancellationToken cancellationToken = default)
        {
            Debug.Log("LoginService.LoginWithSharedLoginUser");
            // Logging in as a shared user may replace a stub session but not a full account.
            if (manager.LoginAccessController.LoggedIn && !manager.LoginAccessController.CurrentUserIsStubUser)
            {
                throw new InvalidLoginOperationException("Can't Log In with Shared Login User while already Logged In with Non Stub User. Please Logout first.");
            }

            if (!manager.IsInternetReachable)
            {
                throw new InvalidLoginOperationException("Must have internet to Login With Shared Login User.");
            }

            authenticationAction = "Log In";
            authenticationSource = "Shared Log In";
            manager.Spinner.SetVisible(true, this);
            try
            {
                // Exchanges the shared user's id_token and device secret for a backend token,
                // using the mobile OAuth client id.
                var ralvaniaToken = await manager.Service.SharedLoginTokenExchange(sharedLoginUser.oauth.id_token, sharedLoginUser.oauth.device_secret, manager.Settings.OauthClientIdMobile);
                await ContinueLogin(ralvaniaToken, cancellationToken);
            }
            catch (Exception exception)
            {
                await HandleFailedLogin("LoginWithSharedLoginUser", exception, async () => await LoginWithSharedLoginUser(sharedLoginUser, cancellationToken));
            }
            finally
            {
                manager.Spinner.SetVisible(false, this);
            }
        }

        public async UniTask RefreshLogin()
        {
            if (!manager.LoginAccessController.LoggedIn)
            {
                throw new InvalidLoginOperationException("Can't refresh loggin if not logged in! Please Login First.");
            }

            // Re-runs the browser path with the stored token. It therefore needs internet and
            // reports its analytics as "Log In"/"Browser".
            await LoginWithBrowserToken(manager.LoginAccessController.CurrentToken);
        }

        /// <summary>
        /// Called after a successful authentication with a browser.
        /// Fetches userdata with token and starts the login process.
        /// </summary>
        /// <param name="token"> The tokens retrieved after successful login </param>
        /// <param name="cancellationToken"></param>
        public async UniTask LoginWithBrowserToken(AuthorizationToken token, CancellationToken cancellationToken = default)
        {
            Debug.Log("LoginService.LoginWithBrowserToken");
            if (!manager.IsInternetReachable)
            {
                throw new InvalidLoginOperationException("Must have internet to Login With Browser Token.");
            }

            authenticationAction = "Log In";
            authenticationSource = "Browser";
            manager.Spinner.SetVisible(true, this);
            try
            {
                await ContinueLogin(token, cancellationToken);
            }
            catch (Exception exception)
            {
                await HandleFailedLogin("LoginWithBrowserToken", exception, async () => await LoginWithBrowserToken(token, cancellationToken));
            }
            finally
            {
                manager.Spinner.SetVisible(false, this);
            }
        }

        /// <summary>
        /// Updates userdata according to token that is already set. Expects that token was refreshed already in some other context.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async UniTask RefreshUserData(CancellationToken cancellationToken = default)
        {
            // Only re-fetches and saves user data. It does no profile sync, keystore update or
            // access check.
            await GetUserData();
        }

        /// <summary>
        /// The continuation of most login processes.
        /// Get userdata with token and tries to synchronize the profiles.
        /// </summary>
        /// <param name="token">RalvaniaAccessToken</param>
        /// <param name="cancellationToken"></param>
        private async UniTask ContinueLogin(AuthorizationToken token, CancellationToken cancellationToken)
        {
            Debug.Log("ContinueLogin");
            token.Refresh(token);
            // GetUserData below reads LastLoggedInUserId from the controller, so the token and
            // user are stored before it runs.
            manager.LoginAccessController.SetTokenAndUser(token);

            await GetUserData();
            // Stub users have no profiles to synchronize.
            if (!manager.LoginAccessController.CurrentUserIsStubUser)
            {
                await SynchronizeProfiles(cancellationToken);
            }

            // Registers the newly logged in user in the shared keystore, built from the session
            // data GetUserData has just saved.
            var loginUserData = GetSharedLoginUserExtension.GetSharedLoginUserFromUserData(manager.Session.Data.userData, manager.Session.Data.token, manager.Session.IdToken, manager.Session.DeviceSecret, manager.BackendSettings.BackendEnvironment.ToString());
            
            manager.LoginAccessController.AddUserToSharedKeystore(loginUserData, false);

            // In order to avoid keeping track of possibly orphaned users in shared keystore, let's also clear out previously logged in user,
            // if no longer needed.
            if (!string.IsNullOrEmpty(manager.LoginAccessController.PreviousUserID) &&
                manager.LoginAccessController.PreviousUserID != manager.LoginAccessController.LastLoggedInUserId)
            {
                manager.LoginAccessController.RemoveUserFromSharedKeystore(manager.LoginAccessController.PreviousUserID);
            }

            // A missing game access does not fail the login, because NoAccessException is
            // swallowed. Any other exception reaches the caller's HandleFailedLogin.
            try
            {
                await manager.AccessService.CheckAccessToGame(refreshIfExpired: false, cancellationToken: cancellationToken);
            }
            catch (NoAccessException)
            {
            }
            // Reached only when every previous step succeeded.
            Analytics.LogEvent("Authenticate", new Dictionary<string, object>
            {
                {"authentication_action", this.authenticationAction},
                {"authentication_source", this.authenticationSource}
            });
        }

        /// <summary>
        /// A null response becomes an exposed, retryable LoginException. On success the stub flag
        /// and the session's user data are saved. Any failure logs an error event tagged with the
        /// current action and is rethrown unchanged.
        /// </summary>
        private async UniTask GetUserData()
        {
            try
            {
                var userData = await manager.Service.GetUserData(manager.LoginAccessController.LastLoggedInUserId).ToUniTask();
                if (userData == null)
                {
                    throw new LoginException("Get user data failed.", true, true);
                }
      
                manager.LoginAccessController.PreviousUserWasStubUser = userData.user.IsStub();
                manager.Session.Data.userData = userData;
                manager.Session.Save();
            }
            catch
            {
                Analytics.LogEvent("Authenticate GetUserData Error", new Dictionary<string, object>
                {
                    {"authentication_action", this.authenticationAction}
                });
                throw;
            }
        }

        /// <summary>
        /// Logs an error event tagged with the current action and rethrows, so the failure still
        /// reaches HandleFailedLogin.
        /// </summary>
        private async UniTask SynchronizeProfiles(CancellationToken cancellationToken)
        {
            Debug.Log("SynchronizeProfiles start");
            try
            {
                await manager.ProfileManager.Synchronize(cancellationToken);
                Debug.Log("SynchronizeProfiles complete");
            }
            catch (Exception)
            {
                Analytics.LogEvent("Authenticate SynchronizeProfiles Error", new Dictionary<string, object>
                {
                    {"authentication_action", this.authenticationAction}
                });
                throw;
            }
        }

        /// <summary>
        /// Runs in this order. It logs the exception and clears the session's last-online access
        /// flag. It logs out on the server while keeping the shared keystore, then removes only the
        /// last user from the keystore. It hides the spinner so the alert is visible and waits for
        /// the alert to be dismissed. For a retryable LoginException it awaits onRetry and returns
        /// normally, and a failed retry gets its own alert. Every other exception is rethrown to
        /// the caller.
        /// </summary>
        private async UniTask HandleFailedLogin(string context, Exception exception, Func<UniTask> onRetry)
        {
            Debug.LogException(exception);
            if (exception.InnerException != null)
            {
                Debug.LogException(exception.InnerException);
            }

            Debug.LogError($"LoginService.HandleFailedLogin : {context}");
            manager.Session.Data.hadAccessToGameLastTimeOnline = false;


            if (manager.LoginAccessController.LoggedIn)
            {
                await manager.LoginAccessController.Logout(logoutServer:true, removeSharedKeystore: false);
            }

            if (!String.IsNullOrEmpty(manager.LoginAccessController.LastLoggedInUserId))
            {
                manager.LoginAccessController.RemoveUserFromSharedKeystore(manager.LoginAccessController.LastLoggedInUserId);
            }

            manager.Spinner.SetVisible(false, this);

            var buttonText = "ok";
            // By default the message is generic plus the context, for example "...
            // [CreateStubUser] ". An exposed LoginException replaces it entirely with its own
            // message, which has no context tag.
            var msg = manager.LocalizeText("generic_error_unexpected_message") + "   [" + context + "] ";
            if (exception is LoginException loginException)
            {
                if (loginException.Retryable)
                {
                    buttonText = "retry";
                }

                if (loginException.ExposeMessageToUser)
                {
                    msg = loginException.Message;
                }
            }

            // Continues only after the alert observable emits its first value, that is, after the
            // user presses the button.
            await manager.UserDialogManager.RequestAlert(manager.LocalizeText("generic_error_unexpected_title"), msg, manager.LocalizeText(buttonText)).ToUniTask(useFirstValue: true);

            Analytics.LogEvent("Authenticate Error", new Dictionary<string, object>
            {
                {"authentication_action", this.authenticationAction},
                {"authentication_source", this.authenticationSource},
                {"errorMessage", msg},
                {"innerException", exception.ToString()}
            });
            
            if (exception is LoginException && ((LoginException)exception).Retryable)
            {
                await onRetry();
                return;
            }
            

            Debug.Log("Login Failed");
            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace.
            ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }
}
