/*
 * A popup that reports one AuthenticationBenefitsDialogResult. When the dialog manager subscribes
 * a request, it stores the observer and wires the login, sign-up and skip buttons. Each button
 * sends its result, completes the observer and removes all button listeners, so later clicks do
 * nothing. The static extension gives IUserDialogManager a RequestAuthenticationBenefits call that
 * requests this result type with null parameters.
 */
using System;
using System.Collections.Generic;
using TellaRel.UserDialogSystem;
using TellaRel.UserDialogSystem.ViewController;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TellaRel.Login
{
    public class AuthenticationBenefitsDialog : UserDialog<AuthenticationBenefitsDialogResult>
    {
        [SerializeField] private Button loginButton;
        [SerializeField] private Button signUpButton;
        [SerializeField] private Button skipButton;
        [SerializeField] private Button overlayButton;

        private IObserver<AuthenticationBenefitsDialogResult> observer;

        protected override void OnRequestSubscribed(IObserver<AuthenticationBenefitsDialogResult> observer, Dictionary<string, object> parameters)
        {
            this.observer = observer;
            
            // The overlay button is made non-interactable and gets no listener, so tapping it
            // cannot end the dialog.
            overlayButton.interactable = false;
              
            loginButton.onClick.AddListener(HandleLogin);
            signUpButton.onClick.AddListener(HandleSignup);
            skipButton.onClick.AddListener(HandleSkip);
        }

        protected override void OnRequestDisposed()
        {
            ClearListeners();
        }

        /// <summary>
        /// Escape is ignored, and the observer stays open until a button is pressed.
        /// </summary>
        protected override void OnRequestEscaped()
        {

        }

        private void ClearListeners()
        {
            loginButton.onClick.RemoveAllListeners();
            signUpButton.onClick.RemoveAllListeners();
            skipButton.onClick.RemoveAllListeners();
            overlayButton.onClick.RemoveAllListeners();
        }

        private void HandleLogin()
        {
            observer.OnNext(AuthenticationBenefitsDialogResult.Login);
            observer.OnCompleted();
            ClearListeners();
        }

        private void HandleSignup()
        {
            observer.OnNext(AuthenticationBenefitsDialogResult.SignUp);
            observer.OnCompleted();
            ClearListeners();
        }

        private void HandleSkip()
        {
            observer.OnNext(AuthenticationBenefitsDialogResult.Skip);
            observer.OnCompleted();
            ClearListeners();
        }
    }
	
    /// <summary>
    /// Empty subclass that binds the generic provider to this result type.
    /// </summary>
    public class AuthenticationBenefitsDialogProvider : UserDialogProvider<AuthenticationBenefitsDialogResult> { }

    public static class AuthenticationBenefitsDialogExtension
    {
        public static IObservable<AuthenticationBenefitsDialogResult> RequestAuthenticationBenefits(this IUserDialogManager manager)
        {
            return manager.Request<AuthenticationBenefitsDialogResult>(null);
        }
    }
}
