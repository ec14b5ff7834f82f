using System;
using System.Collections.Generic;
using TellaRel.UserDialogSystem;
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.Login
{
    public class AuthenticationChoicesNonSubscriberDialog : UserDialog<AuthenticationChoicesNonSubscriberDialogResult>
    {
        [SerializeField] private Button loginButton;
        [SerializeField] private Button signUpButton;
        [SerializeField] private Button skipButton;

        private IObserver<AuthenticationChoicesNonSubscriberDialogResult> observer;

        protected override void OnRequestSubscribed(IObserver<AuthenticationChoicesNonSubscriberDialogResult> observer, Dictionary<string, object> parameters)
        {
            this.observer = observer;

            loginButton.onClick.AddListener(() => Choose(AuthenticationChoicesNonSubscriberDialogResult.Login));
            signUpButton.onClick.AddListener(() => Choose(AuthenticationChoicesNonSubscriberDialogResult.Signup));
            skipButton.onClick.AddListener(() => Choose(AuthenticationChoicesNonSubscriberDialogResult.Skip));
        }

        protected override void OnRequestDisposed()
        {
            ClearListeners();
        }

        protected override void OnRequestEscaped()
        {
        }

        private void Choose(AuthenticationChoicesNonSubscriberDialogResult result)
        {
            ClearListeners();
            observer.OnNext(result);
            observer.OnCompleted();
        }

        private void ClearListeners()
        {
            loginButton.onClick.RemoveAllListeners();
            signUpButton.onClick.RemoveAllListeners();
            skipButton.onClick.RemoveAllListeners();
        }
    }

    public class AuthenticationChoicesNonSubscriberDialogProvider : UserDialogProvider<AuthenticationChoicesNonSubscriberDialogResult> { }

    public static class AuthenticationChoicesNonSubscriberDialogExtension
    {
        public static IObservable<AuthenticationChoicesNonSubscriberDialogResult> RequestAuthenticationChoicesNonSubscriber(this IUserDialogManager manager)
        {
            return manager.Request<AuthenticationChoicesNonSubscriberDialogResult>(null);
        }
    }
}
