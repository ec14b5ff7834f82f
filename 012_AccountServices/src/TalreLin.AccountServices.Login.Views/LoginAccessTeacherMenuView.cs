/*
 * Shows at most one of two buttons, driven by three states: none while Checking, login while
 * Ready, cancel while LoggingIn. A click sets the state before raising its event, and StartLogin
 * and HandleError both return to Ready. At Start, any missing button reference is replaced by a
 * button created under the view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// The teacher's login screen: no button while the session is checked, then login; while logging in, cancel.
    /// </summary>
    public class LoginAccessTeacherMenuView : View
    {
        private enum ViewState
        {
            Checking,
            Ready,
            LoggingIn
        }

        [SerializeField] private Button loginButton;
        [SerializeField] private Button cancelButton;

        /// <summary>
        /// Starts in Checking, so the Refresh at Start hides both buttons until StartLogin is
        /// called.
        /// </summary>
        private ViewState state = ViewState.Checking;

        public event Action onLoginClicked;
        public event Action onCancelClicked;

        public override void Start()
        {
            base.Start();
            // Unity's bool check treats a destroyed button as missing, so a destroyed one is
            // replaced too.
            loginButton = loginButton ? loginButton : CreateButton("Login");
            cancelButton = cancelButton ? cancelButton : CreateButton("Cancel");

            loginButton.onClick.AddListener(OnLoginButtonClicked);
            cancelButton.onClick.AddListener(OnCancelButtonClicked);
            Refresh();
        }

        private void OnDestroy()
        {
            if (loginButton) loginButton.onClick.RemoveListener(OnLoginButtonClicked);
            if (cancelButton) cancelButton.onClick.RemoveListener(OnCancelButtonClicked);
        }

        private Button CreateButton(string buttonName)
        {
            var button = new GameObject(buttonName, typeof(RectTransform), typeof(Button));
            button.transform.SetParent(transform, false);
            return button.GetComponent<Button>();
        }

        public void StartLogin()
        {
            SetState(ViewState.Ready);
        }

        public void HandleError()
        {
            SetState(ViewState.Ready);
        }

        private void OnLoginButtonClicked()
        {
            // The state is set before the event, so a handler that calls HandleError at once ends
            // in Ready, not LoggingIn.
            SetState(ViewState.LoggingIn);
            onLoginClicked?.Invoke();
        }

        private void OnCancelButtonClicked()
        {
            SetState(ViewState.Ready);
            onCancelClicked?.Invoke();
        }

        private void SetState(ViewState value)
        {
            state = value;
            Refresh();
        }

        private void Refresh()
        {
            // StartLogin or HandleError may run before Start has assigned the buttons. These
            // checks skip them then, and the Refresh at Start applies the state later.
            if (loginButton) loginButton.gameObject.SetActive(state == ViewState.Ready);
            if (cancelButton) cancelButton.gameObject.SetActive(state == ViewState.LoggingIn);
        }
    }
}
