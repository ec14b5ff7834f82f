/*
 * Switcher that toggles the visibility of the accessibility settings menu, and deactivates itself
 * when the settings hide the button or when no menu is assigned.
 */
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Accessibility
{
    public class AccessibilitySettingMenuViewSwitcher : ViewSwitcher
    {
        [InjectOptional]
        private IAccessibilitySettings settings;

        #pragma warning disable 0649
        [InjectOptional]
        [SerializeField] private AccessibilitySettingMenuView settingMenuView;
        #pragma warning restore 0649

        /// <summary>
        /// The menu null check runs last, so a missing menu keeps the object inactive even when the
        /// settings enable the button.
        /// </summary>
        private void Awake()
        {
            if (settings != null)
                gameObject.SetActive(settings.ShowAccessibilityButton);

            if (settingMenuView == null)
                gameObject.SetActive(false);
        }

        protected override void SwitchView()
        {
            settingMenuView?.SetVisible(!settingMenuView.Visible);
        }
    }
}
