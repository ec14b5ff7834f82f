/*
 * Checks and refreshes the login session on two triggers. One is an app resume after more than
 * onResumeIntervalSeconds of inactivity; the other is loading a scene listed in
 * refreshLoginScenes. A check starts only when the user is logged in and no check is running. A
 * LoginAccessException leads to a forced logout after a delay, and a spinner is shown while this
 * work runs. Settings can simulate an expired session to exercise the logout path.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Zenject;
using VALROVIA.LoginAccess;
using UnityEngine.SceneManagement;
using Cysharp.Threading.Tasks;
using System.Linq;
using TalreLin.Views.Spinners;
using TalreLin.ApplicationEvents;
using TalreLin.SceneFieldUtility;

namespace TalreLin.AccountServices.Login
{
    public class LoginRefreshController : IApplicationResumeHandler, IInitializable, IDisposable
    {
        /// <summary>
        /// simulateExpiredDelay and refreshLoginSceneLogoutDelay are in seconds. The resume trigger
        /// always uses a logout delay of 0.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public bool debugLog = true;
            public bool simulateExpired = false;
            public float simulateExpiredDelay = 2f;
            public int onResumeIntervalSeconds = 10;
            public List<SceneField> refreshLoginScenes;
            public int refreshLoginSceneLogoutDelay = 2;
        }

        public LoginRefreshController(
            LazyInject<ILoginAccessController> loginAccessController,
            SpinnerView spinnerView,
            Settings settings
        )
        {
            this.loginAccessController = loginAccessController;
            this.spinnerView = spinnerView;
            this.settings = settings;
        }

        /// <summary>
        /// The controller is resolved lazily, on first use of Login rather than at construction.
        /// </summary>
        public ILoginAccessController Login { get { return loginAccessController.Value; } }
        
        private readonly LazyInject<ILoginAccessController> loginAccessController;
        private readonly SpinnerView spinnerView;
        private readonly Settings settings;

        private CancellationTokenSource cancellationTokenSource = null;

        private async UniTask CheckLogoutRefresh(int logoutDelay = 0)
        {
            if (!Login.LoggedIn)
            {
                DebugLog($"===> CheckLogoutRefresh returns because not logged in");
                return;
            }

            // A non-null token source serves as the "check running" flag. A second trigger while a
            // check is awaiting returns at once.
            if (cancellationTokenSource != null)
            {
                DebugLog($"===> CheckLogoutRefresh returns because already checking");
                return;
            }

            cancellationTokenSource = new CancellationTokenSource();

            DebugLog($"===> Login session check. User: {Login.CurrentUser.Id}");
            try
            {
                // The simulated path shows the spinner if there is a delay, waits that delay
                // without cancellation and then throws. The catch below then behaves as for a real
                // expiry.
                if (settings.simulateExpired)
                {
                    if (settings.simulateExpiredDelay > 0f)
                    {
                        spinnerView.SetVisible(true, this);
                    }

                    await UniTask.Delay(
                        TimeSpan.FromSeconds(settings.simulateExpiredDelay),
                        cancellationToken: CancellationToken.None
                    );
                    throw new LoginAccessException("simulated kick out");
                }
                // The spinner is shown up front only when the session is already known to be
                // expired. The same second argument is passed when the finally block hides it.
                if (Login.SessionExpired)
                {
                    spinnerView.SetVisible(true, this);
                }

                await Login.CheckOrRefreshSession(cancellationTokenSource.Token);

                DebugLog($"===> CheckLogoutRefresh, check or refresh ended");
            }
            catch(LoginAccessException)
            {
                DebugLog($"===> Login session expired, logging out. User: {Login.CurrentUser}");

                // Waits the logout delay without cancellation, for example 2 s after a listed
                // scene loads or 0 s on resume.
                await UniTask.Delay(
                    TimeSpan.FromSeconds(logoutDelay),
                    cancellationToken: CancellationToken.None
                );
                // forceLogout is true so the logout goes ahead for a session already judged
                // expired.
                await Login.Logout(cancellationTokenSource.Token, true);

                DebugLog($"===> CheckLogoutRefresh, logout finalized");
            }
            catch(Exception exception)
            {
                // Any other failure is only logged, and the user stays logged in.
                Debug.LogException(exception);
            }
            finally
            {
                // Resetting to null lets the next trigger start a new check. The spinner is hidden
                // on every path.
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
                spinnerView.SetVisible(false, this);
                DebugLog($"===> CheckLogoutRefresh finally");
            }
        }

        private void DebugLog(string message)
        {
            if (settings.debugLog)
            {
                Debug.Log(message);
            }
        }

        public void OnApplicationResume(TimeSpan inactivity)
        {
            DebugLog($"===> {GetType().Name} OnApplicationResume: inactivity {inactivity.TotalSeconds} > settings.interval {settings.onResumeIntervalSeconds}");

            // The comparison is strict: with the default of 10, exactly 10 s of inactivity does
            // not start a check.
            if (inactivity.TotalSeconds > settings.onResumeIntervalSeconds)
            {
                CheckLogoutRefresh().Forget();
            }
        }

        public void Initialize()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Scenes are matched by name only, so a scene whose name matches one in the list
            // triggers a check.
            if (settings.refreshLoginScenes.Any(s => s.SceneName == scene.name))
            {
                CheckLogoutRefresh(settings.refreshLoginSceneLogoutDelay).Forget();
            }
        }

        public void Dispose()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            // A check still running at dispose has its token source disposed here.
            cancellationTokenSource?.Dispose();
        }
    }
}
