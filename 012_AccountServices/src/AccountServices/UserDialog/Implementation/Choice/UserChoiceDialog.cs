/*
 * A yes/no dialog that sends the user's answer to the subscribed observer as one bool, followed by
 * completion. When a request is subscribed, it labels and wires the buttons. The cancel, close and
 * overlay actions are shown and wired only when the request is cancellable. The first extra
 * argument turns a progress view on or off. Confirming sends true and cancelling sends false;
 * either way all button listeners are then removed.
 */
#nullable enable
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.UserDialog.Choice
{
    public class UserChoiceDialog : UserDialog<bool>
    {
        [SerializeField] private Button okButton;
        [SerializeField] private Button cancelButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button overlayButton;
        [SerializeField] private View   progress;

        private IObserver<bool>? observer;

        protected override void OnRequestSubscribed(IObserver<bool> observer, string title, string message, string ok, string cancel, params object[] args)
        {
            this.observer = observer;

            this.cancelButton.gameObject.SetActive(this.Cancellable);
            this.closeButton.gameObject.SetActive(this.Cancellable);
            // Reads the field that the Cancellable property returns, so both give the same value.
            this.overlayButton.interactable = cancellable;

            this.okButton.GetComponentInChildren<Text>().text = ok;
            this.okButton.onClick.AddListener(this.HandleConfirmation);

            if(this.Cancellable) {
                // The true argument lets the lookup find a Text on an inactive child.
                this.cancelButton.GetComponentInChildren<Text>(true).text = cancel;

                this.cancelButton.onClick.AddListener(this.HandleCancellation);
                this.closeButton.onClick.AddListener(this.HandleCancellation);
                this.overlayButton.onClick.AddListener(this.HandleCancellation);
            }

            // When args[0] is present it must be a bool, or the cast throws InvalidCastException.
            bool showProgress = args.Length > 0 && (bool)args[0];

            this.progress.gameObject.SetActive(showProgress);
        }

        protected override void OnRequestDisposed()
        {
            this.ClearListeners();
        }

        protected override void OnRequestEscaped()
        {
            // Escape cancels when cancelling is allowed, and confirms otherwise.
            if(this.Cancellable)
                this.HandleCancellation();
            else
                this.HandleConfirmation();
        }

        private void ClearListeners()
        {
            this.okButton.onClick.RemoveAllListeners();
            this.cancelButton.onClick.RemoveAllListeners();
            this.closeButton.onClick.RemoveAllListeners();
            this.overlayButton.onClick.RemoveAllListeners();
        }

        private void HandleConfirmation()
        {
            // observer is assigned in OnRequestSubscribed. Clearing the listeners afterwards stops
            // a second click from calling OnNext on an observer that has already completed.
            this.observer!.OnNext(true);
            this.observer.OnCompleted();

            this.ClearListeners();
        }

        private void HandleCancellation()
        {
            this.observer!.OnNext(false);
            this.observer.OnCompleted();

            this.ClearListeners();
        }
    }
}
