/*
 * Extends the login user view so that its status badge follows the profile synchronizer. It
 * subscribes to the synchronizer's state stream when initialized, and it re-reads the current
 * state on each refresh. Each state maps to a Progress, Error or Ok status. While a login request
 * is still running and no user is logged in, updates wait so the badge is not set early.
 */
using valrovia.ViewSystem;
using VALROVIA.LoginAccess;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.UserDialog;
using Ralvania.Profiles;
using Ralvania.Synchronization;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Represents the view of the logged in user.
    /// It is synchronized with the state of a profile for signaling potential error.
    /// </summary>
    public class LoginAccessSynchronizedUserViewController : LoginAccessUserViewController
    {
        /// <summary>
        /// Source of both the live state stream used by RefreshStatus and the one-off current state
        /// read in Refresh.
        /// </summary>
        private readonly ISynchronizerManager<IProfile> profileSynchronizerManager;

        public LoginAccessSynchronizedUserViewController(ILoginAccessController loginAccess,
            LoginAccessUserView loginAccessUserView,
            ISynchronizerManager<IProfile> profileSynchronizerManager,
            LoginAccessSimpleDialogView simpleDialogView,
            IUserDialogManager userDialog,
            TeacherModeViewController teacherAccess,
            LoginAccessStatusMenuView loginAccessStatusMenuView)
            : base(loginAccess, loginAccessUserView, simpleDialogView, userDialog, teacherAccess, loginAccessStatusMenuView)
        {
            this.profileSynchronizerManager = profileSynchronizerManager;
        }

        ///<inheritdoc />
        public override void Initialize()
        {
            base.Initialize();
            RefreshStatus().Forget();
        }

        private async UniTaskVoid RefreshStatus()
        {
            // ForEachAwaitAsync awaits each handler before taking the next state, so states are
            // applied in the order they arrive. Cancelling the inherited token source ends the
            // loop.
            await profileSynchronizerManager
                .GetStateStream()
                .ForEachAwaitAsync(async state =>
                {
                    if (CancellationTokenSource.IsCancellationRequested) return;

                    // Holds each state until no request is pending or the user is already logged
                    // in; cancellation ends the wait by throwing, so the state is then never
                    // applied.
                    await UniTask.WaitWhile(() => IsRequestInProgress && !loginAccess.LoggedIn, cancellationToken: CancellationTokenSource.Token);
                    SetUserViewStateFromSynchronizationState(state);
                }, CancellationTokenSource.Token);
        }

        private void SetUserViewStateFromSynchronizationState(SynchronizationState state)
        {
            // The Unity bool check skips a user view that was destroyed or never assigned.
            if (CancellationTokenSource.IsCancellationRequested || !UserView)
            {
                return;
            }

            // States not listed here leave the current status as it is.
            switch (state)
            {
                case SynchronizationState.Synchronizing:
                    UserView.Status.State = LoginAccessStatusView.ViewState.Progress;
                    break;
                // Both out-of-date and awaiting states are shown as Error, meaning local data has
                // not reached the remote side.
                case SynchronizationState.RemotelyOutOfDate:
                case SynchronizationState.AwaitingSynchronization:
                    UserView.Status.State = LoginAccessStatusView.ViewState.Error;
                    break;
                case SynchronizationState.Synchronized:
                    UserView.Status.State = LoginAccessStatusView.ViewState.Ok;
                    break;
            }
        }

        ///<inheritdoc />
        protected override void Refresh()
        {
            base.Refresh();
            // Runs after the base refresh so the synchronization status is the last thing written
            // to the badge.
            SetUserViewStateFromSynchronizationState(profileSynchronizerManager.GetState());
        }
    }
}
