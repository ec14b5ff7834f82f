/*
 * Presents one login controller that forwards each call to a controller chosen at the moment of
 * that call. Offline modes use the fallback controller. Otherwise the user type picks the student
 * or teacher controller, with the fallback for any other type. Login checks connectivity before
 * delegating. ForceLogout clears every profile, logs out through the fallback controller and quits
 * the play session. Initialize loads the stored session into the controller selected at that time.
 */
using System;
using VALROVIA.LoginAccess;
using VALROVIA.Backend.UserBackend;
using TalreLin.AccountServices.Login.Controllers;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;
using System.Threading;
using VALROVIA.Persistence;
using Ralvania.Profiles.Synchronization;
using TalreLin.AccountServices.Login.Utilities;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Backend;
using TalreLin.AccountServices.UserSession;
using TalreLin.AccountServices.Profiles;
using System.Collections.Generic;

namespace TalreLin.AccountServices.Login
{
    /// <summary>
    /// Delegate re-selects on every access, so a change of user type between two calls sends the
    /// later call to a different controller.
    /// </summary>
    public class LoginAccessControllerMultiplexer : Multiplexer<ILoginAccessController>, ILoginAccessController , IInitializable, ILoginAccessForceLogoutController
    {
        private readonly IFullDataStorage storage;
        private readonly LoginAccessMode loginAccessMode;
        private readonly IUserTypeManager userTypeManager;
        private readonly IConnectionChecker connectionChecker;
        private readonly StudentLoginAccessController studentController;
        private readonly TeacherLoginAccessController teacherController;
        private readonly ILoginAccessController fallbackController;
        private readonly ISyncProfileManager profileManager;
        private readonly IUserPlaySessionManager userPlaySessionManager;

        public LoginAccessControllerMultiplexer(
            IFullDataStorage storage,
            LoginAccessMode loginAccessMode,
            IUserTypeManager userTypeManager,
            IConnectionChecker connectionChecker,
            StudentLoginAccessController studentController,
            TeacherLoginAccessController teacherController,
            ILoginAccessController fallbackController,
            ISyncProfileManager profileManager,
            IUserPlaySessionManager userPlaySessionManager
        )
        {
            this.storage = storage;
            this.loginAccessMode = loginAccessMode;
            this.userTypeManager = userTypeManager;
            this.connectionChecker = connectionChecker;
            this.studentController = studentController;
            this.teacherController = teacherController;
            this.fallbackController = fallbackController;
            this.profileManager = profileManager;
            this.userPlaySessionManager = userPlaySessionManager;
        }

        public void Initialize()
        {
            LoadSession();
        }

        protected override ILoginAccessController Select()
        {
            // The mode's name is matched as a case-insensitive substring. Any name containing
            // "offline" selects the fallback controller, whatever the user type.
            if (loginAccessMode.name.ToLower().Contains("offline"))
            {
                return fallbackController;
            }
            switch (userTypeManager.UserType)
            {
                // A user type of None is routed to the student controller.
                case UserType.Student or UserType.None:
                    return studentController;
                case UserType.Teacher or UserType.Educator:
                case UserType.Foundation:
                    return teacherController;
                default: return fallbackController;
            }
        }

#region ILoginAccessController
        public IUserInfo CurrentUser => Delegate.CurrentUser;
        public bool LoggedIn => Delegate.LoggedIn;
        public bool LoggingIn => Delegate.LoggingIn;
        public bool SessionExpired => Delegate.SessionExpired;
        /// <summary>
        /// Add and remove each go to the controller selected at that moment, so a handler stays on
        /// the controller that was current when it was added.
        /// </summary>
        public event LoginAccessUserCallback OnCurrentUserChanged
        {
            add
            {
                Delegate.OnCurrentUserChanged += value;
            }
            remove
            {
                Delegate.OnCurrentUserChanged -= value;
            }
        }

        public UniTask<IUserInfo> RefreshSession(CancellationToken cancellationToken = default)
        {
            return Delegate.RefreshSession(cancellationToken);
        }

        public async UniTask<IUserInfo> Login(CancellationToken cancellationToken = default)
        {
            // The ping runs first. If it fails, a LoginAccessException wrapping a network
            // exception is thrown and the selected controller is never asked to log in.
            if (!await connectionChecker.Ping(cancellationToken))
            {
                throw new LoginAccessException(
                    $"Ping to {connectionChecker.Endpoint} failed: No internet connection",
                    new VALROVIA.Backend.BackendNetworkException("No internet connection")
                );
            }

            return await Delegate.Login(cancellationToken);
        }

        public UniTask<IUserInfo> Logout(CancellationToken cancellationToken = default, bool forceLogout = false)
        {
            return Delegate.Logout(cancellationToken, forceLogout);
        }

        public void LoadSession()
        {
            // The full data storage is handed to the selected controller's LoadSessionSafely.
            Delegate.LoadSessionSafely(storage);
        }

#endregion

        public async UniTask<IUserInfo> ForceLogout()
        {
            Debug.Log($"===> Forcing logout for user {Delegate.CurrentUser}");

            // Profiles are copied into a separate list first, so removal does not happen while the
            // manager itself is being enumerated.
            var profilesToRemove = new List<Ralvania.Profiles.IProfile>();
            profilesToRemove.AddRange(profileManager);
            foreach(var profile in profilesToRemove)
            {
                profileManager.Remove(profile);
            }

            profileManager.Clear();
            // Logs out through the fallback controller, whichever controller Delegate would pick
            // now. The play session is quit only after logout completes, and the fallback's result
            // is returned.
            var userInfo = await fallbackController.Logout();
            await userPlaySessionManager.Quit();

            return userInfo;
        }
    }
}
