using System;
using System.Collections.Generic;
using TellaRel.UserDialogSystem;
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.Login
{
    public class AuthenticationChoicesSubscriberDialog : UserDialog<AuthenticationChoicesSubscriberDialogResult>
    {
        [SerializeField] private Button loginButton;
        [SerializeField] private Button signUpButton;
        [SerializeField] private Button skipButton;

        private IObserver<AuthenticationChoicesSubscriberDialogResult> observer;

        protected override void OnRequestSubscribed(IObserver<AuthenticationChoicesSubscriberDialogResult> observer, Dictionary<string, object> parameters)
        {
            this.observer = observer;

            loginButton.onClick.AddListener(() => Choose(AuthenticationChoicesSubscriberDialogResult.Login));
            signUpButton.onClick.AddListener(() => Choose(AuthenticationChoicesSubscriberDialogResult.Signup));
            skipButton.onClick.AddListener(() => Choose(AuthenticationChoicesSubscriberDialogResult.Skip));
        }

        protected override void OnRequestDisposed()
        {
            ClearListeners();
        }

        protected override void OnRequestEscaped()
        {
        }

        private void Choose(AuthenticationChoicesSubscriberDialogResult result)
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

    public class AuthenticationChoicesSubscriberDialogProvider : UserDialogProvider<AuthenticationChoicesSubscriberDialogResult> { }

    public static class AuthenticationChoicesSubscriberDialogExtension
    {
        public static IObservable<AuthenticationChoicesSubscriberDialogResult> RequestAuthenticationChoicesSubscriber(this IUserDialogManager manager)
        {
            return manager.Request<AuthenticationChoicesSubscriberDialogResult>(null);
        }
    }
}
