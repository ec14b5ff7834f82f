using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// The first avatar of a student: the editor changes the avatar only, the name is the account's.
    /// </summary>
    public class AvatarSelectionMenuView : View
    {
        [SerializeField] private ProfileEditorView profileEditorView;

        public ProfileEditorView ProfileEditorView => profileEditorView;

        public void Refresh()
        {
            profileEditorView.NameInputEnabled = false;
        }
    }
}
