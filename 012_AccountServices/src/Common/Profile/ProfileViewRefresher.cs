/*
 * Keeps a set of profile views showing the data of one profile. Initialize subscribes to the
 * manager's update event, then runs the same handler once for every profile the manager already
 * holds. The handler ignores any profile whose Id differs. Views added later get data right away,
 * and Dispose ends the subscription.
 */
#pragma warning disable 0649
using valrovia.ViewSystem;
using System.Collections.Generic;
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles;

namespace TalreLin.AccountServices.Profiles.Controller
{
    public class ProfileViewRefresher : global::Zenject.IInitializable, System.IDisposable
    {
        private readonly IProfile profile;
        private readonly IProfileManager profileManager;
        private readonly ProfileAvatarBundle profileAvatarBundle;

        private readonly List<IProfileView> views = new List<IProfileView>();

        public ProfileViewRefresher(
            IProfileManager profileManager,
            IProfile profile,
            ProfileAvatarBundle profileAvatarBundle,
            IEnumerable<IProfileView> views
        )
        {
            this.profileManager = profileManager;
            this.profile = profile;
            this.profileAvatarBundle = profileAvatarBundle;
            this.views.AddRange(views);
        }

        public void Initialize()
        {
            // Subscribing before the loop means an update raised while the views are being filled
            // is not missed.
            profileManager.onUpdated += OnProfileRefreshed;

            foreach (var profile in profileManager)
            {
                OnProfileRefreshed(profile);
            }
        }

        public void Add(IProfileView profileView)
        {
            views.Add(profileView);
            // A late view gets data built from the profile passed to the constructor, not from the
            // manager's latest copy.
            profileView.Profile = profile.ToViewData(profileAvatarBundle, false);
        }

        public void Remove(IProfileView profileView)
        {
            views.Remove(profileView);
        }

        private void OnProfileRefreshed(IProfile profile)
        {
            // Profiles are matched by Id, not by reference. The view data is built once and shared
            // by all views.
            if (this.profile.Id == profile.Id)
            {
                var viewData = profile.ToViewData(profileAvatarBundle, false);
                foreach (var view in views)
                {
                    view.Profile = viewData;
                }
            }
        }

        public void Dispose()
        {
            profileManager.onUpdated -= OnProfileRefreshed;
        }
    }
}
