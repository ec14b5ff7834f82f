/*
 * Base classes for dialog views. The non-generic class holds the title and message texts and the
 * waiting and cancellable flags, and its Dispose hides the view. The generic class turns each
 * display call into a cold observable. Each subscription fills in the texts, marks the dialog as
 * waiting, sets cancellable from whether the cancel label is non-empty, and hands over to the
 * subclass. Disposing the subscription clears the waiting flag and calls OnRequestDisposed.
 * Pressing Escape calls OnRequestEscaped.
 */
#nullable enable
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.UserDialog
{
    public class UserDialog : View, IUserDialog
    {
        private readonly MultipleAssignmentDisposable request = new MultipleAssignmentDisposable();

        [Header("User Dialog")]
        [SerializeField] protected bool isWaitingForUser;
        [SerializeField] protected bool cancellable;

        [SerializeField] protected Text title;
        [SerializeField] protected Text message;

        public bool IsWaitingForUser => isWaitingForUser;
        public bool Cancellable      => cancellable;

        public void Dispose()
        {
            request.Dispose();
            SetVisible(false);
        }
    }

    public abstract class UserDialog<T> : UserDialog, IUserDialog<T>
    {
        public IObservable<T> DisplayRequest(string title, string message, string ok, string cancel, params object[] args)
        {
            return Observable.Create<T>(
                observer => {
                    isWaitingForUser = true;
                    // A null or empty cancel label makes the dialog non-cancellable, so
                    // UserChoiceDialog hides its cancel, close and overlay actions.
                    cancellable      = !String.IsNullOrEmpty(cancel);

                    this.title.text   = title;
                    this.message.text = message;

                    OnRequestSubscribed(observer, title, message, ok, cancel, args);

                    // AddTo ties this cleanup to the dialog's GameObject, so destroying the dialog
                    // also runs it.
                    return Disposable.Create(() =>
                    {
                        isWaitingForUser = false;
                        OnRequestDisposed();
                    }).AddTo(this);
                }
            );
        }

        protected abstract void OnRequestSubscribed(IObserver<T> observer, string title, string message, string ok, string cancel, params object[] args);
        protected abstract void OnRequestDisposed();
        protected abstract void OnRequestEscaped();

        protected virtual void Update()
        {
            // Checked every frame while the component is enabled.
            if(Input.GetKeyDown(KeyCode.Escape)) OnRequestEscaped();
        }
    }
}
