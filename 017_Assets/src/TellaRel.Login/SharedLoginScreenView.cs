/*
 * Forwards its two buttons as events and toggles between two states: busy, with a spinner and
 * disabled buttons, and ready, showing a username.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TellaRel.Login
{
    /// <summary>
    /// Offers a user of the shared keystore: continue as them, or don't use that account.
    /// </summary>
    public class SharedLoginScreenView : View
    {
        [SerializeField] private Button continueButton;
        [SerializeField] private Button dontUseAccountButton;
        [SerializeField] private Text usernameText;
        [SerializeField] private View spinner;

        public event Action OnContinueClick;
        public event Action OnDontUseAccountClick;

        private void Awake()
        {
            continueButton.onClick.AddListener(() => OnContinueClick?.Invoke());
            dontUseAccountButton.onClick.AddListener(() => OnDontUseAccountClick?.Invoke());
        }

        public void SetUser(string username)
        {
            // Showing a user also ends the busy state, hiding the spinner and enabling both
            // buttons.
            usernameText.text = username;
            spinner.SetVisible(false);
            continueButton.interactable = true;
            dontUseAccountButton.interactable = true;
        }

        public void ShowSpinnerAndDisableButtons()
        {
            // Disables both buttons while busy, so neither event fires again until SetUser.
            spinner.SetVisible(true);
            continueButton.interactable = false;
            dontUseAccountButton.interactable = false;
        }

        private void OnDestroy()
        {
            // Removes the Awake listeners on destroy.
            continueButton.onClick.RemoveAllListeners();
            dontUseAccountButton.onClick.RemoveAllListeners();
        }
    }
}
