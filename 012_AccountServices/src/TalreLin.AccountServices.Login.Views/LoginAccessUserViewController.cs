/*
 * Keeps the logged-in user's view in step with the login state, and turns the showing of the
 * logout dialog into a logout. Initialize subscribes to the user-changed event and to the dialog's
 * visibility, then refreshes once so the views match the state at start. When the dialog becomes
 * visible while someone is logged in and no logout is running, Logout awaits the dialog-driven
 * logout and refreshes afterwards, whatever its outcome. Dispose unsubscribes and cancels the
 * shared token source, which cancels the token a running logout was given and keeps late callbacks
 * from refreshing.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Utilities;
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.UserDialog;
using valrovia.ViewSystem;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Represents the logged in user: their view shows while someone is logged in; opening the logout dialog asks them
    /// to confirm, then logs them out.
    /// </summary>
    public class LoginAccessUserViewController : IInitializable, IDisposable
    {
        protected readonly ILoginAccessController loginAccess;

        private readonly LoginAccessSimpleDialogView simpleDialogView;
        private readonly IUserDialogManager userDialog;
        private readonly LoginAccessStatusMenuView statusMenuView;

        public LoginAccessUserViewController(
            ILoginAccessController loginAccess,
            LoginAccessUserView loginAccessUserView,
            LoginAccessSimpleDialogView simpleDialogView,
            IUserDialogManager userDialog,
            TeacherModeViewController teacherAccess,
            LoginAccessStatusMenuView loginAccessStatusMenuView)
        {
            this.loginAccess = loginAccess;
            UserView = loginAccessUserView;
            this.simpleDialogView = simpleDialogView;
            this.userDialog = userDialog;
            statusMenuView = loginAccessStatusMenuView;
        }

        protected LoginAccessUserView UserView { get; }

        /// <summary>
        /// One source for the controller's whole life: Dispose cancels it, and both handlers check
        /// it so that no refresh happens after disposal.
        /// </summary>
        protected CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        /// <summary>A logout is being confirmed or done.</summary>
        protected bool IsRequestInProgress { get; private set; }

        public virtual void Initialize()
        {
            loginAccess.OnCurrentUserChanged += OnCurrentUserChanged;
            simpleDialogView.OnVisibleChange += OnLogoutDialogVisibleChange;
            // Refreshing here covers a login that happened before the subscription, for which no
            // event will fire.
            Refresh();
        }

        protected virtual void Refresh()
        {
            // Either view may be missing, so each is only touched when it tests true.
            if (UserView)
                UserView.SetVisible(loginAccess.LoggedIn);

            // The status menu is only hidden on logout and never shown here, so a login leaves its
            // visibility as it is.
            if (statusMenuView && !loginAccess.LoggedIn)
                statusMenuView.SetVisible(false);
        }

        private void OnCurrentUserChanged(IUserInfo userInfo)
        {
            if (!CancellationTokenSource.IsCancellationRequested)
                Refresh();
        }

        private void OnLogoutDialogVisibleChange(IView view)
        {
            // Showing the dialog is the logout request. The flag stops a second show during a
            // running logout from starting another one, and nothing happens when no one is logged
            // in.
            if (view.Visible && !IsRequestInProgress && loginAccess.LoggedIn)
                Logout().Forget();
        }

        private async UniTaskVoid Logout()
        {
            // The flag is set before the first await, so a visibility change raised during the
            // dialog is already ignored.
            IsRequestInProgress = true;
            try
            {
                await loginAccess.LogoutWithUserDialog(simpleDialogView, userDialog, allowForceQuit: true, cancellationToken: CancellationTokenSource.Token);
            }
            finally
            {
                // A finally block runs on success, cancellation and failure alike, so the flag is
                // always cleared. The refresh is skipped once Dispose has cancelled.
                IsRequestInProgress = false;
                if (!CancellationTokenSource.IsCancellationRequested)
                    Refresh();
            }
        }

        public virtual void Dispose()
        {
            loginAccess.OnCurrentUserChanged -= OnCurrentUserChanged;
            // The dialog view is checked before unsubscribing because it may already be gone when
            // the controller is disposed.
            if (simpleDialogView)
                simpleDialogView.OnVisibleChange -= OnLogoutDialogVisibleChange;

            // Cancelling comes last, after both handlers are detached, and it also stops the
            // refresh in a pending logout's finally block.
            CancellationTokenSource.Cancel();
        }
    }
}
