/*
 * Base view for a dialog that answers with a T. Subscribing to DisplayRequest fills the title and
 * message and marks the dialog as waiting; subclasses handle the buttons in OnRequestSubscribed.
 * Disposing the subscription calls OnRequestDisposed once. While the dialog waits, the Escape key,
 * which is also the Android back button in Unity, calls OnRequestEscaped.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TellaRel.UserDialogSystem
{
    public abstract class UserDialog<T> : View
    {
        [Header("User Dialog")]
        [SerializeField] protected Text title;
        [SerializeField] protected Text message;

        /// <summary>
        /// Set on subscribe and cleared on the first dispose, so OnRequestDisposed runs at most
        /// once per request and Escape is only handled while the flag is set.
        /// </summary>
        private bool isWaitingForUser;

        public bool Cancellable { get; private set; }

        public IObservable<T> DisplayRequest(Dictionary<string, object> parameters)
        {
            return Observable.Create<T>(observer =>
            {
                isWaitingForUser = true;
                // Cancellable only when the parameters hold a non-empty string under "cancel"; a
                // missing key or a value that is not a string leaves it false.
                Cancellable = parameters != null && parameters.TryGetValue("cancel", out var cancel) && !string.IsNullOrEmpty(cancel as string);

                SetText(title, parameters, "title");
                SetText(message, parameters, "message");

                OnRequestSubscribed(observer, parameters);

                return Disposable.Create(() =>
                {
                    if (!isWaitingForUser)
                    {
                        return;
                    }

                    isWaitingForUser = false;
                    OnRequestDisposed();
                });
            });
        }

        protected abstract void OnRequestSubscribed(IObserver<T> observer, Dictionary<string, object> parameters);
        protected abstract void OnRequestDisposed();
        protected abstract void OnRequestEscaped();

        protected virtual void Update()
        {
            if (isWaitingForUser && Input.GetKeyDown(KeyCode.Escape))
            {
                OnRequestEscaped();
            }
        }

        private static void SetText(Text text, Dictionary<string, object> parameters, string key)
        {
            if (text == null)
            {
                return;
            }

            // A missing key or a non-string value gives null, which empties the text and hides its
            // object.
            var value = parameters != null && parameters.TryGetValue(key, out var parameter) ? parameter as string : null;
            text.text = value ?? string.Empty;
            text.gameObject.SetActive(!string.IsNullOrEmpty(value));
        }
    }
}
