/*
 * Shows the logged-in user's id and name in every injected profile view and updates them whenever
 * the login user changes. Zenject calls Initialize, which subscribes and pushes the current user
 * at once, and calls Dispose, which unsubscribes.
 */
using System;
using System.Collections.Generic;

using TalreLin.AccountServices.Profiles.Views;

using VALROVIA.Backend;
using VALROVIA.LoginAccess;

using Zenject;


namespace TalreLin.AccountServices.Profiles.Controller
{
    public class ProfileUserViewRefresher : IInitializable, IDisposable
    {
        private readonly ILoginAccessController loginAccess;
        private readonly List<IProfileView> views = new List<IProfileView>();

        public ProfileUserViewRefresher(ILoginAccessController loginAccess, IEnumerable<IProfileView> views)
        {
            this.loginAccess = loginAccess;
            this.views.AddRange(views);
        }

        public void Initialize()
        {
            loginAccess.OnCurrentUserChanged += OnUserChanged;
            OnUserChanged(loginAccess.CurrentUser);
        }

        private void OnUserChanged(VALROVIA.Backend.UserBackend.IUserInfo userInfo)
        {
            // A null user gives an empty id and name, which clears what the views show.
            ProfileViewData userData = new ProfileViewData
            {
                id = userInfo != null ? userInfo.Id : string.Empty,
                name = userInfo != null ? userInfo.UserName : string.Empty
            };
            foreach (IProfileView view in views)
            {
                view.Profile = userData;
            }
        }

        public void Dispose()
        {
            loginAccess.OnCurrentUserChanged -= OnUserChanged;
        }

    }
}
