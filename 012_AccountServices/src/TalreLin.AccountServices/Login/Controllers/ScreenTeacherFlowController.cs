/*
 * Runs a teacher sign-in screen: it shows an intro spinner for half a second, then the teacher
 * menu, and tries to resume an existing session. If that succeeds, it starts the play session. Any
 * other failure except cancellation switches the view into login mode and wires its login and
 * cancel buttons. Each login click makes a new token source, which the cancel button and Dispose
 * can cancel. A failed attempt puts the view in its error state and shows a one-button dialog with
 * the exception message. Dispose unhooks the buttons, cancels and disposes both token sources, and
 * ends the dialog subscription.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Utilities;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.AccountServices.UserSession;
using TalreLin.Views.Spinners;
using UniRx;
using VALROVIA.Glocalization;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    /// <summary>
    /// Bound through Zenject as an initializable, disposable screen flow; Initialize starts the
    /// whole sequence.
    /// </summary>
    public class ScreenTeacherFlowController :
        IDisposable,
        IInitializable,
        IScreenFlowController
    {
        [Inject] private IUserPlaySessionManager userPlaySessionManager;
        [Inject] private ILoginAccessController loginAccessController;
        [Inject] private LoginAccessTeacherMenuView view;
        [Inject] private IUserDialogManager userDialog;
        [Inject] private LocalizationManager localizationManager;
        [Inject] private SpinnerView introSpinnerView;

        /// <summary>
        /// Created once per Play call and used only for the session check. Only Dispose cancels it.
        /// </summary>
        private CancellationTokenSource refreshCancellation;
        /// <summary>
        /// Replaced on each login click, so the cancel button and Dispose act on the most recent
        /// attempt only.
        /// </summary>
        private CancellationTokenSource loginCancellation;
        /// <summary>
        /// Assigning a new subscription to a SerialDisposable disposes the previous one. At most
        /// one error dialog subscription stays alive.
        /// </summary>
        private readonly SerialDisposable userDialogSubscription = new SerialDisposable();

        /// <summary>
        /// The returned UniTask is not awaited and the default token is passed, so the intro delay
        /// cannot be cancelled from here.
        /// </summary>
        public void Initialize() => Play();

        public async UniTask Play(CancellationToken cancellationToken = default)
        {
            introSpinnerView.SetVisible(true);
            // The delay counts scaled game time because ignoreTimeScale is false.
            await UniTask.Delay(TimeSpan.FromSeconds(0.5), ignoreTimeScale: false, cancellationToken: cancellationToken);
            introSpinnerView.SetVisible(false);
            view.SetVisible(true);

            refreshCancellation = new CancellationTokenSource();
            try
            {
                // Uses refreshCancellation's token rather than the Play parameter. The session
                // check can only be cancelled by Dispose.
                var info = await loginAccessController.CheckOrRefreshSession(refreshCancellation.Token);
                HandleSuccessfulLogin(info);
            }
            catch (OperationCanceledException)
            {
                UnityEngine.Debug.Log("Refresh cancelled");
            }
            catch (Exception)
            {
                // Any non-cancellation failure, such as having no stored session, falls through to
                // interactive login.
                SetupLogin();
            }
        }

        public void Dispose()
        {
            // Removing a handler that was never added is a no-op for C# events, so this is
            // harmless if SetupLogin never ran.
            view.onLoginClicked -= OnLoginClicked;
            view.onCancelClicked -= OnCancelClicked;

            // Cancel runs before Dispose so that pending awaits see the cancellation before the
            // sources are released.
            refreshCancellation?.Cancel();
            loginCancellation?.Cancel();

            refreshCancellation?.Dispose();
            loginCancellation?.Dispose();
            userDialogSubscription.Dispose();
        }

        private void SetupLogin()
        {
            view.StartLogin();

            // The buttons are only subscribed once the automatic refresh has failed.
            view.onLoginClicked += OnLoginClicked;
            view.onCancelClicked += OnCancelClicked;
        }
        private void OnLoginClicked() => Login();

        /// <summary>
        /// Each click creates a fresh token source before the 350 ms pause, so a cancel during the
        /// pause or during the login call stops this attempt.
        /// </summary>
        private async void Login()
        {
            loginCancellation = new CancellationTokenSource();
            var cancellationToken = loginCancellation.Token;
            // The 350 ms wait runs on the Update player loop in scaled time.
            await UniTask.Delay(350, false, PlayerLoopTiming.Update, cancellationToken);

            try
            {
                var info = await loginAccessController.Login(cancellationToken);
                HandleSuccessfulLogin(info);
            }
            catch (OperationCanceledException)
            {
                UnityEngine.Debug.Log("Login cancelled");
            }
            catch (Exception e)
            {
                HandleFailedLogin(e);
            }

        }

        /// <summary>
        /// The null-conditional means a cancel click before any login click does nothing.
        /// </summary>
        private void OnCancelClicked() => loginCancellation?.Cancel();

        private void HandleSuccessfulLogin(VALROVIA.Backend.UserBackend.IUserInfo userInfo)
        {
            // The returned user info is not used. Reaching this point is enough to start the play
            // session.
            userPlaySessionManager.Start();
        }

        private void HandleFailedLogin(Exception e)
        {
            view.HandleError();
            
            // CatchIgnore swallows errors from the dialog stream so that Subscribe does not throw.
            // The dialog has an empty title, the exception text, and a single localized OK choice.
            userDialogSubscription.Disposable = userDialog.RequestChoice(
                title: "",
                message: e.Message,
                localizationManager.Get<string>("TalreLin.Ok")
            )
            .CatchIgnore()
            .Subscribe();
            
        }
    }
}
