/*
 * Runs the avatar step of the login flow. On Play it refreshes the view, gives the current profile
 * a random avatar, shows that profile in the editor and waits through the base class until
 * Complete is called. Start and OnDestroy attach and detach the editor's validate event, which
 * starts an async handler. The handler picks the profile that matches the view, fills in a missing
 * avatar, synchronizes the profile and restores the local avatar name if the synchronized result
 * can't be resolved.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    /// <summary>
    /// Screen is the view passed to the base class, typed as AvatarSelectionMenuView.
    /// </summary>
    public class AvatarSelectionMenuController : ScreenController<AvatarSelectionMenuView>
    {
        [Inject] private ISyncProfileManager profileManager = null;
        [Inject] private ProfileAvatarBundle        profileAvatarBundle  = null;

        public override async UniTask Play(CancellationToken cancellationToken = default)
        {
            Screen.Refresh();
            var profile = profileManager.Current;
            // A new random avatar is set on every Play, replacing any avatar the current profile
            // already had.
            profile.SetAvatar(profileAvatarBundle.GetRandomAvatar().name);
            // Runs after SetAvatar so that the editor opens showing the avatar just picked.
            Screen.ProfileEditorView.Profile = profile.ToViewData(profileAvatarBundle);
            await base.Play(cancellationToken);
        }

        void Start()
        {
            Screen.ProfileEditorView.onValidate += OnAvatarSelectionValidate;
        }

        void OnDestroy()
        {
            Screen.ProfileEditorView.onValidate -= OnAvatarSelectionValidate;
        }

        void OnAvatarSelectionValidate(IProfileView view)
        {
            // Forget discards the returned task, so the event handler returns before the profile
            // is synchronized.
            OnAvatarSelectionValidateAsync(view).Forget();
        }

        async UniTaskVoid OnAvatarSelectionValidateAsync(IProfileView view)
        {
            var viewData = view.Profile;

            // Searching for the related profile
            var profile = profileManager.Get(view.Profile.id);

            // A view id that the manager doesn't know falls back to the current profile.
            profile = profile ?? profileManager.Current;

            //Verifying: Dev is debugging if selecting the avatar selection during flow tests.
            if (viewData.avatar == null && !string.IsNullOrEmpty(profile.GetAvatar()))
            {
                Debug.Log($"Setting random avatar. profile {profile}, profileViewData.avatar {viewData.avatar?.name}");
                // If the bundle has no avatar for the stored name, this still leaves null, and the
                // next block then picks a random avatar.
                viewData.avatar = profileAvatarBundle.GetAvatar(profile.GetAvatar());
            }

            if (viewData.avatar == null)
            {
                Debug.LogException(new System.InvalidOperationException($"BugFix: empty avatar selected {profile}"));
                // Reached whenever both the view and the profile's stored name fail to give an
                // avatar.
                viewData.avatar = profileAvatarBundle.GetRandomAvatar();
            }

            profile.SetAvatar(view.Profile.avatar.name);

            // Local change
            var localAvatar = profile.GetAvatar();//It can be null, garbage
            // Upload result
            profile = await profileManager.SynchronizedUpdate(profile);

            
            // Sometime we get a weird bug. this results don't make sense
            if (string.IsNullOrEmpty(profile.GetAvatar()) ||
                profileAvatarBundle.GetAvatar(profile.GetAvatar()) == null)
            {
                Debug.LogException(new System.InvalidOperationException(
                    $"====> Avatar selected, profile {profile}, avatar should not be null"));
                // localAvatar is the name set just before SynchronizedUpdate; it is written back
                // when the synchronized profile has no avatar name or a name the bundle can't
                // resolve. The profile is then made current and passed to Update.
                profile.SetAvatar(localAvatar);
                profileManager.Current = profile;
                profileManager.Update(profile);
            }
            // Reached on both paths; this hides the screen and sets the flag that ends the base
            // Play wait.
            Complete();
        }

    }
}
