/*
 * Mirrors the current user and the selected profile into the crash report's user metadata.
 * Initialize writes the present values before subscribing, so the metadata is set even if nothing
 * changes afterwards; Dispose unsubscribes both handlers. A null user or profile writes null for
 * its keys.
 */
using System;
using Ralvania.Profiles;
using TalreLin.AccountServices.Login;
using UnityEngine.CrashReportHandler;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.AccountServices.Diagnostics.Reports
{
    /// <summary>
    /// Tells a crash report who was using the app: the user, their type and the profile selected.
    /// </summary>
    public class CrashReportMetadataUpdater : IInitializable, IDisposable
    {
        private readonly ILoginAccessController loginAccess;
        private readonly IUserTypeManager userTypeManager;
        private readonly IProfileManager profileManager;

        public CrashReportMetadataUpdater(ILoginAccessController loginAccess, IUserTypeManager userTypeManager, IProfileManager profileManager)
        {
            this.loginAccess = loginAccess;
            this.userTypeManager = userTypeManager;
            this.profileManager = profileManager;
        }

        public void Initialize()
        {
            OnCurrentUserChanged(loginAccess.CurrentUser);
            OnProfileSelected(profileManager.Current);

            loginAccess.OnCurrentUserChanged += OnCurrentUserChanged;
            profileManager.onSelected += OnProfileSelected;
        }

        private void OnCurrentUserChanged(IUserInfo userInfo)
        {
            CrashReportHandler.SetUserMetadata("user_id", userInfo?.Id);
            // user_type is read from userTypeManager only at the moment the user changes, so a
            // later change of type alone leaves the old value in place.
            CrashReportHandler.SetUserMetadata("user_type", userInfo == null ? null : userTypeManager.UserType.ToString());
        }

        private void OnProfileSelected(IProfile profile)
        {
            CrashReportHandler.SetUserMetadata("profile_id", profile?.Id);
        }

        public void Dispose()
        {
            loginAccess.OnCurrentUserChanged -= OnCurrentUserChanged;
            profileManager.onSelected -= OnProfileSelected;
        }
    }
}
