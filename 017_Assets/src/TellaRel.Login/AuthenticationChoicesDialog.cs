/*
 * Binds three buttons to one pending dialog request and answers it with the value the subclass
 * maps to the pressed button.
 */
using System;
using System.Collections.Generic;
using TellaRel.UserDialogSystem;
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.Login
{
    // The login screen's choice between logging in, signing up and skipping, answered with the result type's value.
    public abstract class AuthenticationChoicesDialog<T> : UserDialog<T>
    {
        [SerializeField] private Button loginButton;
        [SerializeField] private Button signUpButton;
        [SerializeField] private Button skipButton;

        /// <summary>
        /// The observer of the current request, replaced on each new subscription.
        /// </summary>
        private IObserver<T> observer;

        protected abstract T Login { get; }
        protected abstract T Signup { get; }
        protected abstract T Skip { get; }

        protected override void OnRequestSubscribed(IObserver<T> observer, Dictionary<string, object> parameters)
        {
            this.observer = observer;

            // Listeners are added per request and removed on a choice or on dispose, so they never
            // pile up across requests.
            loginButton.onClick.AddListener(() => Choose(Login));
            signUpButton.onClick.AddListener(() => Choose(Signup));
            skipButton.onClick.AddListener(() => Choose(Skip));
        }

        protected override void OnRequestDisposed()
        {
            ClearListeners();
        }

        /// <summary>
        /// Escape does nothing; the request ends only through a button.
        /// </summary>
        protected override void OnRequestEscaped()
        {
        }

        private void Choose(T result)
        {
            // Listeners are cleared before completing, so a second click cannot send a value after
            // OnCompleted.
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
}
