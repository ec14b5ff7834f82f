/*
 * Wraps another login controller for students, forwarding its state and its user-changed event
 * unchanged and adding profile work around login, refresh and logout. Login quits teacher mode,
 * reuses the device's profile of the user or creates one from the user's id and name, and gives it
 * the UI locale when it has no culture yet. It then adds and selects that profile. RefreshSession
 * fails with LoginException when the profile is gone, so the student has to log in again. Logout
 * persists pending data before the inner logout, then clears every profile and quits the play
 * session.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Storage;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.UserSession;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Glocalization;
using VALROVIA.LoginAccess;

namespace TalreLin.AccountServices.Login
{
    /// <summary>
    /// The login of a student: they play their own profile, the one of their user, in the app's language; logging out
    /// takes their profile off the device.
    /// </summary>
    public class StudentLoginAccessController : ILoginAccessController
    {
        private readonly ISyncProfileManager profileManager;
        private readonly IUserPlaySessionManager userPlaySessionManager;
        private readonly ILoginAccessController loginAccess;
        private readonly TeacherMode teacherMode;
        private readonly LocaleManager localeManager;
        private readonly DataStorageManager dataStorageManager;

        public StudentLoginAccessController(
            ISyncProfileManager profileManager,
            IUserPlaySessionManager userPlaySessionManager,
            ILoginAccessController loginAccess,
            TeacherMode teacherMode,
            LocaleManager localeManager,
            DataStorageManager dataStorageManager)
        {
            this.profileManager = profileManager;
            this.userPlaySessionManager = userPlaySessionManager;
            this.loginAccess = loginAccess;
            this.teacherMode = teacherMode;
            this.localeManager = localeManager;
            this.dataStorageManager = dataStorageManager;
        }

        public IUserInfo CurrentUser => loginAccess.CurrentUser;
        public bool LoggedIn => loginAccess.LoggedIn;
        public bool LoggingIn => loginAccess.LoggingIn;
        public bool SessionExpired => loginAccess.SessionExpired;

        /// <summary>
        /// Handlers are attached to the inner controller itself, and this wrapper keeps no list of
        /// its own.
        /// </summary>
        public event LoginAccessUserCallback OnCurrentUserChanged
        {
            add => loginAccess.OnCurrentUserChanged += value;
            remove => loginAccess.OnCurrentUserChanged -= value;
        }

        /// <summary>Throws <see cref="LoginException"/> when the student's profile is no longer on the device.</summary>
        public async UniTask<IUserInfo> RefreshSession(CancellationToken cancellationToken = default)
        {
            var userInfo = await loginAccess.RefreshSession(cancellationToken);
            // The profile check runs after the inner refresh, so the session is already refreshed
            // when the exception is thrown.
            if (profileManager.Get(userInfo.Id) == null)
                throw new LoginException($"The profile of the student {userInfo.Id} is not on the device: log in again");

            return userInfo;
        }

        public async UniTask<IUserInfo> Login(CancellationToken cancellationToken = default)
        {
            var userInfo = await loginAccess.Login(cancellationToken);
            // Teacher mode is quit only after the inner login succeeded, because a failed login
            // throws before this line.
            teacherMode.Quit();

            // A returning student keeps their stored profile and its metadata. Only a first login
            // builds one, so a user whose id has no profile gets a new profile named after their
            // user name.
            var profile = profileManager.Get(userInfo.Id) ?? new Profile(userInfo.Id, userInfo.UserName);
            // A culture already stored is kept. The UI locale is written only when none is stored
            // and a current locale exists.
            if (string.IsNullOrEmpty(profile.GetCultureName()) && localeManager.CurrentLocaleUI)
                profile.SetCulture(localeManager.CurrentLocaleUI);

            // Awaited, so Login returns only once the profile is added and selected.
            await profileManager.SynchronizedAddAndSelect(profile, cancellationToken);
            return userInfo;
        }

        public async UniTask<IUserInfo> Logout(CancellationToken cancellationToken = default, bool forceLogout = false)
        {
            // Changes are persisted before the logout, while the student's data is still in place
            // to be written.
            dataStorageManager.PersistChanges();
            var userInfo = await loginAccess.Logout(cancellationToken, forceLogout);

            // Profiles are cleared only after the inner logout returns. If that call throws, the
            // profiles and the play session stay.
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
