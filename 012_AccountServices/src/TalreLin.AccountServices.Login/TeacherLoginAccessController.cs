/*
 * Wraps another login controller for teachers, passing its state and its user-changed event
 * through and tying teacher mode to the session. After a successful login or session refresh,
 * teacher mode is forced on. Logout persists pending data and awaits the inner logout. It then
 * quits teacher mode, clears all profiles on the device and quits the play session, in that order.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Synchronization;
using TalreLin.AccountServices.Storage;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.UserSession;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;

namespace TalreLin.AccountServices.Login
{
    /// <summary>
    /// The login of a teacher: the teacher mode is on while they are logged in; logging out takes their students'
    /// profiles off the device.
    /// </summary>
    public class TeacherLoginAccessController : ILoginAccessController
    {
        private readonly ILoginAccessController loginAccess;
        private readonly ISyncProfileManager profileManager;
        private readonly TeacherMode teacherMode;
        private readonly IUserPlaySessionManager userPlaySessionManager;
        private readonly DataStorageManager dataStorageManager;

        public TeacherLoginAccessController(
            ILoginAccessController loginAccess,
            ISyncProfileManager profileManager,
            TeacherMode teacherMode,
            IUserPlaySessionManager userPlaySessionManager,
            DataStorageManager dataStorageManager)
        {
            this.loginAccess = loginAccess;
            this.profileManager = profileManager;
            this.teacherMode = teacherMode;
            this.userPlaySessionManager = userPlaySessionManager;
            this.dataStorageManager = dataStorageManager;
        }

        public IUserInfo CurrentUser => loginAccess.CurrentUser;
        public bool LoggedIn => loginAccess.LoggedIn;
        public bool LoggingIn => loginAccess.LoggingIn;
        public bool SessionExpired => loginAccess.SessionExpired;

        public event LoginAccessUserCallback OnCurrentUserChanged
        {
            // Handlers go straight to the inner controller, so subscribing here is the same as
            // subscribing there.
            add => loginAccess.OnCurrentUserChanged += value;
            remove => loginAccess.OnCurrentUserChanged -= value;
        }

        public async UniTask<IUserInfo> RefreshSession(CancellationToken cancellationToken = default)
        {
            var userInfo = await loginAccess.RefreshSession(cancellationToken);
            // Teacher mode is forced on after a refresh as well as after a login, so a refreshed
            // session also starts in teacher mode. A failed refresh throws first and leaves
            // teacher mode untouched.
            teacherMode.ForceActivation();
            return userInfo;
        }

        public async UniTask<IUserInfo> Login(CancellationToken cancellationToken = default)
        {
            var userInfo = await loginAccess.Login(cancellationToken);
            teacherMode.ForceActivation();
            return userInfo;
        }

        public async UniTask<IUserInfo> Logout(CancellationToken cancellationToken = default, bool forceLogout = false)
        {
            // Persisting comes first, before the inner logout changes the user.
            dataStorageManager.PersistChanges();
            var userInfo = await loginAccess.Logout(cancellationToken, forceLogout);

            // This cleanup runs only after the inner logout returns normally. If that call throws,
            // teacher mode stays on and the profiles stay on the device.
            teacherMode.Quit();
            profileManager.Clear();
            await userPlaySessionManager.Quit();
            return userInfo;
        }

        public void LoadSession()
        {
            loginAccess.LoadSession();
        }
    }
}
