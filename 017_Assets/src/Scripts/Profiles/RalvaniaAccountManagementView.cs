/*
 * Account panel whose logout and delete-account buttons stay hidden until their localized label,
 * formatted with the user's email, arrives through a StringChanged callback. Clicks are only
 * forwarded as the OnLogoutClick and OnDeleteAccountClick events, for a controller to handle.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Localization;

namespace TellaRel.Profiles.View
{
    public class RalvaniaAccountManagementView : valrovia.ViewSystem.View
    {
        [SerializeField] Button logoutButton;
        [SerializeField] Text logoutButtonText;
        [SerializeField] LocalizedString logoutButtonLocalizedString;
        
        [SerializeField] Button deleteAccountButton;
        [SerializeField] Text deleteAccountButtonText;
        [SerializeField] LocalizedString deleteAccountButtonLocalizedString;

        public event Action OnLogoutClick;
        public event Action OnDeleteAccountClick;
        
        /// <summary>
        /// Both buttons start hidden. With zero profiles they stay hidden; otherwise each enabled
        /// button appears once its label resolves.
        /// </summary>
        public void InitializeButtons(string email, int numberOfRegisteredProfiles, bool logoutEnabled, bool deleteAccountEnabled)
        {
            logoutButton.onClick.AddListener(OnLogoutClicked);
            logoutButton.gameObject.SetActive(false);

            deleteAccountButton.onClick.AddListener(OnDeleteAccountClicked);
            deleteAccountButton.gameObject.SetActive(false);

            if(numberOfRegisteredProfiles == 0)
            {
                logoutButton.gameObject.SetActive(false);
                deleteAccountButton.gameObject.SetActive(false);
                return;
            }

            // Removing the previous label callbacks first keeps repeated calls from stacking
            // duplicate handlers.
            logoutButtonLocalizedString.StringChanged -= RefreshLogoutButton;
            deleteAccountButtonLocalizedString.StringChanged -= RefreshDeleteAccountButton;

            if(logoutEnabled)
            {
                // The email becomes the format argument of the localized label; RefreshString
                // makes the callback fire with the formatted text.
                logoutButtonLocalizedString.Arguments = new object[] { email };
                logoutButtonLocalizedString.StringChanged += RefreshLogoutButton;
                logoutButtonLocalizedString.RefreshString();
            }
            
            if(deleteAccountEnabled)
            {
                deleteAccountButtonLocalizedString.Arguments = new object[] { email };
                deleteAccountButtonLocalizedString.StringChanged += RefreshDeleteAccountButton;
                deleteAccountButtonLocalizedString.RefreshString();
            }
        }

        /// <summary>
        /// Runs on every change to the label, for example a locale switch, updating the text and
        /// revealing the button.
        /// </summary>
        private void RefreshLogoutButton(string text)
        {
            logoutButtonText.text = text;
            logoutButton.gameObject.SetActive(true);
        }

        private void RefreshDeleteAccountButton(string text)
        {
            deleteAccountButtonText.text = text;
            deleteAccountButton.gameObject.SetActive(true);
        }

        private void OnLogoutClicked()
        {
            OnLogoutClick?.Invoke();
        }

        private void OnDeleteAccountClicked()
        {
            OnDeleteAccountClick?.Invoke();
        }

        /// <summary>
        /// Removes the label callbacks and click listeners added in InitializeButtons.
        /// </summary>
        private void OnDestroy()
        {
            logoutButtonLocalizedString.StringChanged -= RefreshLogoutButton;
            deleteAccountButtonLocalizedString.StringChanged -= RefreshDeleteAccountButton;
            
            logoutButton.onClick.RemoveListener(OnLogoutClicked);
            deleteAccountButton.onClick.RemoveListener(OnDeleteAccountClicked);
        }
    }
}
