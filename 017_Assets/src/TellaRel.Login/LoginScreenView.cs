/*
 * Turns the screen's four buttons into events for a controller and switches between three panels:
 * options, browser wait and error. The controller calls AttemptLogin or AttemptSignUp to show the
 * wait panel, and ShowError to show a message. The retry button only raises its event, leaving the
 * panel change to whoever handles it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TellaRel.Login
{
    /// <summary>
    /// The web login screen: log in or sign up, the wait while the browser is open, and the error with a retry.
    /// </summary>
    public class LoginScreenView : View
    {
        [SerializeField] private Button loginButton;
        [SerializeField] private Button signUpButton;
        [SerializeField] private Button cancelButton;
        [SerializeField] private Button retryButton;
        [SerializeField] private View optionsPanel;
        [SerializeField] private View browserPanel;
        [SerializeField] private View errorPanel;
        [SerializeField] private Text errorText;

        public event Action OnAttemptLoginClick;
        public event Action OnAttemptSignUpClick;
        public event Action OnCancelLoginClick;
        public event Action OnRetryLoginClick;

        // Over a full-screen browser the user comes back to this screen, so it offers a way to cancel.
        public bool UseFullscreenBrowser { get; set; }

        private void Awake()
        {
            // The null-conditional invoke makes a click with no subscriber do nothing.
            loginButton.onClick.AddListener(() => OnAttemptLoginClick?.Invoke());
            signUpButton.onClick.AddListener(() => OnAttemptSignUpClick?.Invoke());
            cancelButton.onClick.AddListener(() => OnCancelLoginClick?.Invoke());
            retryButton.onClick.AddListener(() => OnRetryLoginClick?.Invoke());
        }

        public void AttemptLogin()
        {
            // Login and sign-up show the same wait panel.
            ShowBrowserPanel();
        }

        public void AttemptSignUp()
        {
            ShowBrowserPanel();
        }

        public void ShowError(string message)
        {
            errorText.text = message;
            // Hides the other two panels, so only the error shows.
            optionsPanel.SetVisible(false);
            browserPanel.SetVisible(false);
            errorPanel.SetVisible(true);
        }

        private void ShowBrowserPanel()
        {
            optionsPanel.SetVisible(false);
            errorPanel.SetVisible(false);
            browserPanel.SetVisible(true);
            // Read at show time, so UseFullscreenBrowser must be set before AttemptLogin or
            // AttemptSignUp to take effect.
            cancelButton.gameObject.SetActive(UseFullscreenBrowser);
        }

        private void OnDestroy()
        {
            // Removes the click listeners added in Awake when the view is destroyed.
            loginButton.onClick.RemoveAllListeners();
            signUpButton.onClick.RemoveAllListeners();
            cancelButton.onClick.RemoveAllListeners();
            retryButton.onClick.RemoveAllListeners();
        }
    }
}
