/*
 * Commits edits from a profile editor view. The validation handler is attached only while the view
 * is visible. On validation, the stored profile with the same id takes the view's nickname and
 * avatar name, goes through a synchronized update, and the view is hidden.
 */
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Controller
{
    public class ProfileEditorController : MonoBehaviour
    {
        [Inject] private ISyncProfileManager profileManager;
        [SerializeField] private ProfileEditorView view;

        private void Start()
        {
            view.OnVisibleChange += OnVisibleChange;
        }

        private void OnDestroy()
        {
            view.OnVisibleChange -= OnVisibleChange;
            // Removing the validation handler here covers destruction while the view is still
            // visible; removing a handler that is not attached has no effect.
            view.onValidate -= OnChangeValidation;
        }

        private void OnVisibleChange(valrovia.ViewSystem.IView v)
        {
            if (view.Visible)
            {
                view.onValidate += OnChangeValidation;
            }
            else
            {
                view.onValidate -= OnChangeValidation;
            }
        }

        private void OnChangeValidation(IProfileView profileView)
        {
            IProfile profile = profileManager.Get(profileView.Profile.id);
            profile.Nickname = profileView.Profile.name;
            profile.SetAvatar(profileView.Profile.avatar.name);

            profileManager.SynchronizedUpdate(profile);
            view.SetVisible(false);
        }
    }
}
