/*
 * Holds an action behind an internet check: if the manager reports the network reachable, the
 * callback runs at once. Otherwise a localized no-connection alert with a retry button appears.
 * Each answer re-checks reachability and either reopens the alert or runs the callback, so the
 * loop ends only when the connection returns or a cancellable alert is declined.
 */
using System;
using TellaRel.UserDialogSystem;
using UniRx;
using UnityEngine;

namespace TellaRel 
{
    public class InternetGate : IDisposable
    {
        TellaRelManager manager;
        /// <summary>
        /// Holds the subscription of the most recently opened alert; disposing the gate disposes
        /// that one.
        /// </summary>
        MultipleAssignmentDisposable chainRequest = new MultipleAssignmentDisposable();
        
        public InternetGate(TellaRelManager manager)
        {
            this.manager = manager;
        }

        IObservable<bool> OpenPopup(bool cancelable)
        {
            if (cancelable)
            {
                return this.manager.UserDialogManager.RequestCancellableAlert(
                    this.manager.LocalizeText("not_connected_to_internet"), 
                    this.manager.LocalizeText("retry"));
            }

            return this.manager.UserDialogManager.RequestAlert(
                this.manager.LocalizeText("not_connected_to_internet"), 
                this.manager.LocalizeText("retry"));
        }

        public void EnsureInternetReachable(Action onInternetReachable = null, bool cancelable = false)
        {
            if (this.manager.IsInternetReachable)
            {
                onInternetReachable?.Invoke();

                return;
            }

            // The returned subscription is tied to the manager's lifetime through AddTo.
            this.manager.InternetGate.ShowNoConnectionPopup(onInternetReachable, cancelable).AddTo(this.manager);
        }

        public IDisposable ShowNoConnectionPopup(Action onReconnected = null, bool cancelable = false)
        {
            Debug.Log("ShowNoConnectionPopup");
            chainRequest.Disposable = OpenPopup(cancelable).Subscribe((popupResult) =>
            {
                // A false result from a cancellable alert means the user declined, so the callback
                // is dropped.
                if (popupResult == false && cancelable)
                {
                    return;
                }

                this.RetryConnecting(popupResult, cancelable, onReconnected);
            });

            return chainRequest;
        }

        void RetryConnecting(bool result, bool cancelable, Action onReconnected)
        {
            Debug.Log("RetryConnecting");
            if (this.manager.IsInternetReachable == false)
            {
               this.ShowNoConnectionPopup(onReconnected, cancelable);

                return;
            }

            onReconnected?.Invoke();
        }
        
         public void Dispose()
        {
            chainRequest.Dispose();
        }
    }
}
