/*
 * Shows the "welcome back" message with the profile's name, plus a "wrong user" button that raises
 * OnWrongUserClick. Text is rebuilt whenever the profile is set, the view becomes visible or the
 * locale changes. While visible, the button is moved under an optional separate parent and placed
 * first among its siblings; otherwise it returns under this view. Start subscribes to the events
 * and OnDestroy removes them.
 */
using System;
using VALROVIA.Glocalization;
using Zenject;
using UnityEngine;
using valrovia.ViewSystem;
using UnityEngine.UI;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Profiles.Views;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Represents The wee View in the Smaller Corner that says "Welcome back: &lt;Name&gt;"
    /// </summary>
    public class WelcomeBackMenuView : View, IProfileView, ILocaleHandler
    {
        [SerializeField] private ProfileAvatarView profileAvatarView;
        [SerializeField] private Button wrongUserButton;
        [SerializeField] private Transform wrongUserParent;
        [SerializeField] private Text wrongUserButtonText;
        [SerializeField] private Text welcomeBackMessage;
        /// <summary>
        /// Comes from the inspector or optional injection, and TranslateUI reads its name.
        /// </summary>
        [SerializeField] [InjectOptional] private ProfileViewData profile;
        [Inject] private LocaleManager localeManager;

        public ProfileAvatarView ProfileAvatarView => profileAvatarView;

        public event Action OnWrongUserClick;

        private void OnWrongUserButtonClicked()
        {
            OnWrongUserClick?.Invoke();
        }
        
        ///<inheritdoc />
        public ProfileViewData Profile
        {
            get => profile;
            set
            {
                profile = value;
                // Translation is skipped while the view is hidden; the visibility handler fills
                // the text in later.
                TranslateUI(this);
            }
        }
        
        ///<inheritdoc />
        public override void Start()
        {
            base.Start();
            wrongUserButton.onClick.AddListener(OnWrongUserButtonClicked);

            // Both handlers run on each visibility change, hiding as well as showing.
            OnVisibleChange += TranslateUI;
            OnVisibleChange += WrongButtonParenting;
            localeManager.RegisterLocaleHandler(this);
            
            // Applies the current visibility right away, since no change event may follow Start.
            TranslateUI(this);
            WrongButtonParenting(this);
        }

        private void WrongButtonParenting(IView view)
        {
            var parent = transform;
            // Falls back to this view's transform when no parent is set or the view is hidden, so
            // the button leaves the other parent when the view hides.
            if(wrongUserParent && view.Visible)
            {
                parent = wrongUserParent;
            }
            wrongUserButton.transform.SetParent(parent);
            // As the first sibling, the button is drawn behind the parent's other children.
            wrongUserButton.transform.SetAsFirstSibling();
        }

        ///<inheritdoc />
        public void OnDestroy()
        {
            wrongUserButton.onClick.RemoveListener(OnWrongUserButtonClicked);
            OnVisibleChange -= TranslateUI;
            OnVisibleChange -= WrongButtonParenting;
            localeManager.UnregisterLocaleHandler(this);
        }

        private void TranslateUI(IView view)
        {   
            // Hidden views are not translated; becoming visible triggers translation again.
            if (!view.Visible) return;
            welcomeBackMessage.text = LegacyLocalizationManager.Get("TalreLin.WelcomeBackMenu.WelcomeBackMessage", profile.name);
            wrongUserButtonText.text = LegacyLocalizationManager.Get("TalreLin.WelcomeBackMenu.WrongUserButton", profile.name);
        }

        ///<inheritdoc />
        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            // Called by the locale manager on a language change, so text in a visible view updates
            // at once.
            TranslateUI(this);
        }
    }
}
