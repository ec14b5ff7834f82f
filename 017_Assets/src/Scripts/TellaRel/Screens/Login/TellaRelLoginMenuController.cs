/*
 * Runs the login flow. Initialize takes the manager singleton, then routes to the shared-login
 * screen or, through a parent gate, to the web login screen, based on Destination and the two skip
 * flags. Shared login falls back to web login unless SkipWebLogin is set. Outcomes end in
 * OnLoginSuccess or OnLoginFailed, which close the loading screen and invoke the caller's
 * callbacks. Callers must set Destination, the flags and the callbacks before Initialize, because
 * GoToLogin reads them straight away.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.Commands;
using TalreLin.Core;
using TalreLin.Core.Api;
using TalreLin.GoogleSignIn;
using TalreLin.Localization;
using TalreLin.Net;
using TalreLin.Persistence;
using TellaRel;
using TellaRel.Navigation;
using TellaRel.Service.Security;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using Object = UnityEngine.Object;

namespace TellaRel.Login
{
    public class TellaRelLoginMenuController : MonoBehaviour
    {
        /// <summary>
        /// SharedLoginOnly forces the shared path and disables web login. Any value is also passed
        /// into the web login screen's launch data.
        /// </summary>
        [NonSerialized]public LoginScreenLaunchData.Actions Destination;        
        /// <summary>
        /// If both skip flags are still true after the Destination override, GoToLogin throws.
        /// </summary>
        [NonSerialized]public bool SkipSharedLogin;        
        [NonSerialized]public bool SkipWebLogin;        
       
        /// <summary>
        /// Either callback may be null, since both are invoked with ?.Invoke.
        /// </summary>
        [NonSerialized]public Action OnLoginSuccessCallback;        
        [NonSerialized]public Action OnLoginFailedCallback;        
        
        [SerializeField] private ScreenController loadingScreen;        
        [SerializeField] private ScreenController loginScreen;        
        [SerializeField] private SharedLoginScreenViewController sharedLoginScreen;        
        
        /// <summary>
        /// Assigned in Initialize and dereferenced by every later step without a null check.
        /// </summary>
        private TellaRelManager manager;
        													       	           
        public void Initialize()
        {
            UnityEngine.Debug.Log("TellaRelLoginMenuController loaded");
            
            manager = TellaRelManager.Instance;
                       
            // Only logs in the editor. Execution still continues into GoToLogin with a null
            // manager.
            if (Application.isEditor && manager == null)
            {
                Debug.LogError("you are probably trying to run the TellaRelGameMenu scene directly, which won't work. Run the TellaRelIntro scene and get to the game to test this scene");
            }            

            GoToLogin();
        }                

        private void GoToLogin()
        {
            UnityEngine.Debug.Log("TellaRelLoginMenuController.GoToLogin");
            
            // SharedLoginOnly overrides whatever skip flags the caller set.
            if (Destination == LoginScreenLaunchData.Actions.SharedLoginOnly)
            {
                //we are going to shared login only, so make sure we are not going to also do a normal login
                SkipSharedLogin = false;
                SkipWebLogin = true;
            }
                        
            if (!SkipSharedLogin)
            {
                // Starts the async flow without awaiting it. The return keeps web login from also
                // starting here.
                LaunchSharedLoginScreen().Forget();
                return;
            }
            
            if (!SkipWebLogin)
            {
                GoToWebLoginParentGate();
                return;
            }
            
            // The exception is thrown synchronously out of Initialize.
            throw new ArgumentException("Cannot skip shared login and web login!");
        }

        private async UniTask LaunchSharedLoginScreen()
        {
            await ScreenOrientationUtility.AllowAny();
            
            manager.Analytics.LogEvent("Reach SharedLogin Screen");
            UnityEngine.Debug.Log("Reach SharedLogin Screen");
            loadingScreen.Launch(manager);
            
            var screenLaunchData = new SharedLoginScreenLaunchData(false);
            
            try
            {
                // The call completes with the first value the screen emits. If that value is not a
                // SharedLoginScreenCompletion, the cast throws and control goes to the catch block
                // below.
                var sharedLoginResult = (SharedLoginScreenCompletion) await sharedLoginScreen.Launch(manager, screenLaunchData).ToUniTask(true);
                
                UnityEngine.Debug.Log($"Shared Login complete CompletedBySelectingUser: {sharedLoginResult.CompletedBySelectingUser} LoggedIn: {manager.LoginAccessController.LoggedIn} IsStubUser: {manager.Session.Data.IsStubUser} SkipWebLogin: {SkipWebLogin}");
                                
                // Success needs all three: a user picked on the screen, an active login, and a
                // session that is not a stub user.
                if (sharedLoginResult.CompletedBySelectingUser && manager.LoginAccessController.LoggedIn && !manager.Session.Data.IsStubUser)
                {
                    this.OnLoginSuccess();
                    return;
                }
                
                //try regular login after completing shared login if needed
                if (!SkipWebLogin)
                {
                    GoToWebLoginParentGate();
                }
                else
                {
                    UnityEngine.Debug.Log("Login skipped.");
                    OnLoginFailed();
                }
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                        
                if(!SkipWebLogin)
                {
                    GoToWebLoginParentGate();
                }
                else
                {
                    OnLoginFailed();
                }
            } 
        }
        
        private void GoToWebLoginParentGate()
        {
          // Closes the loading screen before the parent gate. LaunchWebLoginScreen launches it
          // again if the gate is passed.
          loadingScreen.Complete();

          // Passing the gate starts web login. Failing it goes straight to OnLoginFailed.
          manager.GoTroughParentGate(() =>
          {
              LaunchWebLoginScreen().Forget();
          }, OnLoginFailed);
        }
        
        private async UniTask LaunchWebLoginScreen()
        {
            manager.Analytics.LogEvent("Reach Login Screen");
            UnityEngine.Debug.Log("Reach Login Screen");            
            loadingScreen.Launch(manager);
           
            try
            {
                var data = new LoginScreenLaunchData(Destination, true);
                await loginScreen.Launch(manager, data).ToUniTask(true);
                // Runs whatever the screen returned. LoginComplete decides the outcome from
                // manager state, not from the screen's result.
                LoginComplete();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                OnLoginFailed();
            }                         
        }
        
      
        private void LoginComplete()
        {
            //we have completed the game login in one way or another
            UnityEngine.Debug.Log($"Login complete, hasAccessToCurrentApp: {manager.AccessService.HasPremiumAccess}, hasStudentPassWithAccessToCurrentApp: {manager.AccessService.HasStudentPassAccessToCurrentApp} isLoggedIn:{manager.LoginAccessController.LoggedIn}");

            // Same check as the shared path, minus the user-selection condition.
            if (manager.LoginAccessController.LoggedIn && !manager.Session.Data.IsStubUser)
            {
               OnLoginSuccess();
            }
            else
            {
                OnLoginFailed();
            }

            return;
        }
        

        private void OnLoginSuccess()
        {
            UnityEngine.Debug.Log("TellaRelLoginMenuController.OnLoginSuccess");

            // A pending student-pass redemption takes over. The loading screen stays up and
            // OnLoginSuccessCallback is not invoked.
            if (manager.StudentPassController.RedeemingIsPending)
            {
                manager.StudentPassController.OnStudentPassEnrollDeepLinkMatched();
                return;
            }
            
            loadingScreen.Complete();
            OnLoginSuccessCallback?.Invoke();

        }
        
        private void OnLoginFailed()
        {
            UnityEngine.Debug.Log("TellaRelLoginMenuController.OnLoginFailed");
            // The loading screen is completed on every failure path before the callback runs.
            loadingScreen.Complete();
            OnLoginFailedCallback?.Invoke();
        }
    }        
}
