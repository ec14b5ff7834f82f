/*
 * Keeps every injected profile view showing the manager's selected profile. Initialize subscribes
 * to selection changes and pushes the current profile at once if there is one. Each change
 * converts the profile to view data once and assigns it to all views, and Dispose unsubscribes.
 */
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.Profiles.Controller;
using Ralvania.Profiles;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Controller
{
    public class CurrentProfileSelectedViewRefresher : IInitializable, IDisposable
    {
        private readonly IProfileManager profileManager;
        private readonly ProfileAvatarBundle profileAvatarBundle;
        private readonly List<IProfileView> views = new List<IProfileView>();

        public CurrentProfileSelectedViewRefresher(IProfileManager profileManager, ProfileAvatarBundle profileAvatarBundle, IEnumerable<IProfileView> views)
        {
            this.profileManager = profileManager;
            this.profileAvatarBundle = profileAvatarBundle;
            // The views are copied into a list this object owns, so later changes to the injected
            // sequence are not seen.
            this.views.AddRange(views);
        }

        public void Initialize()
        {
            profileManager.onSelected += OnProfileRefreshed;
            // With no current profile yet, the views stay untouched until the first selection
            // event.
            if (profileManager.Current != null)
            {
                OnProfileRefreshed(profileManager.Current);
            }
        }

        private void OnProfileRefreshed(IProfile profile)
        {
            var profileViewData = profile.ToViewData(profileAvatarBundle);
            foreach (var profileView in views)
            {
                profileView.Profile = profileViewData;
            }
        }

        public void Dispose()
        {
            profileManager.onSelected -= OnProfileRefreshed;
        }
    }
}
