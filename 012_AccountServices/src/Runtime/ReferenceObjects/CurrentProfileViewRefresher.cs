/*
 * Pushes the profile manager's current profile into all injected views. Initialize subscribes to
 * onUpdated and applies the current profile at once when there is one, and Dispose unsubscribes.
 */
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles;
using System;
using System.Collections.Generic;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Controller
{
    public class CurrentProfileViewRefresher : IInitializable, IDisposable
    {
        private readonly IProfileManager profileManager;
        private readonly ProfileAvatarBundle profileAvatarBundle;
        private readonly List<IProfileView> views = new List<IProfileView>();

        public CurrentProfileViewRefresher(IProfileManager profileManager, ProfileAvatarBundle profileAvatarBundle, IEnumerable<IProfileView> views)
        {
            this.profileManager = profileManager;
            this.profileAvatarBundle = profileAvatarBundle;
            this.views.AddRange(views);
        }

        public void Initialize()
        {
            // Subscribing before the first push means no later update is missed; if Initialize
            // never runs, the views stay empty.
            profileManager.onUpdated += OnProfileRefreshed;
            if (profileManager.Current != null)
            {
                OnProfileRefreshed(profileManager.Current);
            }
        }

        private void OnProfileRefreshed(IProfile profile)
        {
            // View data is built once per event, and the same instance is shared by every view.
            var profileViewData = profile.ToViewData(profileAvatarBundle);
            foreach (var profileView in views)
            {
                profileView.Profile = profileViewData;
            }
        }

        public void Dispose()
        {
            profileManager.onUpdated -= OnProfileRefreshed;
        }
    }
}
