/*
 * Keeps a profile selector view in step with the profile manager. At start and on each change of
 * login user, it rebuilds the view's list sorted by nickname. A selection made in the view becomes
 * the manager's current profile. Start subscribes to both events, and OnDestroy removes the
 * subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Ralvania.Profiles;

using TalreLin.AccountServices.Profiles.Views;

using UnityEngine;

using Zenject;

using VALROVIA.Backend;
using VALROVIA.LoginAccess;


namespace TalreLin.AccountServices.Profiles.Controller
{
    public class ProfileSelectorController : MonoBehaviour
    {
        #region [SerializeField]
        [Inject] private ILoginAccessController loginAccess;
        [Inject] private IProfileManager profileManager;
        [Inject] private ProfileAvatarBundle profileAvatarBundle;

        [SerializeField] private ProfileSelectorView profileSelectorView;
        #endregion

        #region monobehaviour callbacks
        private void Start()
        {
            loginAccess.OnCurrentUserChanged += OnCurrentUserChanged;
            profileSelectorView.onProfileSelected += OnProfileSelected;
            RefreshPopulation();
        }

        private void OnDestroy()
        {
            loginAccess.OnCurrentUserChanged -= OnCurrentUserChanged;
            profileSelectorView.onProfileSelected -= OnProfileSelected;
        }
        #endregion

        #region methods

        
        private void OnCurrentUserChanged(VALROVIA.Backend.UserBackend.IUserInfo currentUser)
        {
            RefreshPopulation();
        }

        private void RefreshPopulation()
        {
            // The sorted sequence is lazy, so it runs against the manager again each time it is
            // enumerated below.
            IEnumerable<IProfile> profileToAdd = profileManager.OrderBy(p => p.Nickname);

            // When the current profile is not in the list and profiles exist, the first one by
            // nickname is made current, so the selection below has an id from the list.
            if (profileToAdd.Contains(profileManager.Current) == false && profileToAdd.Any())
            {
                // Select it
                profileManager.Current = profileToAdd.First();
            }

            // Reset the VIEW
            profileSelectorView.RemoveAllProfiles();

            // Populate it

            if (profileToAdd.Any())
            {
                // Avatars are matched to the bundle by name; a profile whose avatar name matches
                // no avatar in the bundle gets a null avatar.
                profileSelectorView.Populate(profileToAdd.Select(p => new ProfileViewData
                {
                    id = p.Id,
                    name = p.Nickname,
                    avatar = profileAvatarBundle.Avatars.ToList().Find(a => a.name == p.GetAvatar())
                }));

                profileSelectorView.SelectProfile(profileManager.Current.Id);
            }

            // Refresh also runs when there are no profiles, after the view has been emptied.
            profileSelectorView.Refresh();

        }
        #endregion

        #region [Listener] callbacks
        private void OnProfileSelected(string id)
        {
            profileManager.Current = profileManager.Get(id);
        }

        #endregion

        #region [Timeline] events
        #endregion

        #region [Animation] events
        #endregion

        #region [EditorButton] buttons
        #endregion

        #region [EditorContextMenu] menus
        #endregion

        #region coroutines
        #endregion

    }
}
