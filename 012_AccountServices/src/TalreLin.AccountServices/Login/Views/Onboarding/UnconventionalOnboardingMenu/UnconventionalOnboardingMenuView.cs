/*
 * Shows an onboarding prompt, built from the profile's name, that invites registering an account.
 * Clicking the button shows a spinner and raises OnGoToTalreLinAccount. Refresh hides the spinner
 * again. Each time the view becomes visible, a bounce animation is triggered.
 */
using System;
using Zenject;
using UnityEngine;
using valrovia.ViewSystem;
using UnityEngine.UI;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Profiles.Views;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Presents an onboarding view which invites a user who hasn't logged in yet to register an account
    /// </summary>
    public class UnconventionalOnboardingMenuView : View, IProfileView
    {
        /// <summary>
        /// Set from the inspector or by injection when available; TranslateUI reads its name.
        /// </summary>
        [SerializeField] [InjectOptional] private ProfileViewData profile;
        [SerializeField] private Text onboardingMessage;
        [SerializeField] private Button goToTalreLinAccountButton;
        [SerializeField] private View spinner;
        [SerializeField] private Animator noomAnimator;

        public event Action OnGoToTalreLinAccount;

        ///<inheritdoc />
        public ProfileViewData Profile
        {
            get => profile;
            set
            {
                profile = value;
                // The message is rebuilt on every assignment, so a new profile shows at once.
                TranslateUI();
            }
        }

        private void OnTalreLinAccountButtonClicked()
        {
            // The spinner stays visible until Refresh hides it.
            spinner.SetVisible(true);
            OnGoToTalreLinAccount?.Invoke();
        }

        ///<inheritdoc />
        public override void Start()
        {
            base.Start();
            TranslateUI();
            // Hooks the inherited visibility event; OnDestroy removes this and the click listener.
            base.OnVisibleChange += OnVisibleChange;
            goToTalreLinAccountButton.onClick.AddListener(OnTalreLinAccountButtonClicked);
        }

        private void OnVisibleChange(IView obj)
        {
            if (obj.Visible)
            {
                // Runs only when the view becomes visible, not when it hides.
                noomAnimator.SetTrigger("Bounce");
            };
        }

        ///<inheritdoc />
        public void OnDestroy()
        {
            base.OnVisibleChange -= OnVisibleChange;
            goToTalreLinAccountButton.onClick.RemoveListener(OnTalreLinAccountButtonClicked);
        }

        ///<inheritdoc />
        public void Refresh()
        {
            spinner.SetVisible(false);
        }

        private void TranslateUI()
        {
            // The profile name is passed to the localized message as its argument.
            onboardingMessage.text = LegacyLocalizationManager.Get("TalreLin.UnconventionalOnboardingMenu.Message", profile.name);
        }
    }
}
