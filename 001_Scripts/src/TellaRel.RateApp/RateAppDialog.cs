/*
 * Wires the two buttons when a dialog request is subscribed, and a click or escape pushes one
 * result and completes the observer. Listeners are removed on a choice and on disposal, so later
 * clicks push nothing more. RequestRateApp asks the manager for this dialog and opens the store
 * page as a side effect of Rate.
 */
using System;
using System.Collections.Generic;
using TellaRel.UserDialogSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.RateApp
{
    // Asks whether to rate the app now or later; escaping is later.
    public class RateAppDialog : UserDialog<RateAppDialogResult>
    {
        [SerializeField] private Button rateButton;
        [SerializeField] private Button laterButton;

        /// <summary>
        /// The current request's observer, kept for Choose.
        /// </summary>
        private IObserver<RateAppDialogResult> observer;

        protected override void OnRequestSubscribed(IObserver<RateAppDialogResult> observer, Dictionary<string, object> parameters)
        {
            this.observer = observer;

            rateButton.onClick.AddListener(() => Choose(RateAppDialogResult.Rate));
            laterButton.onClick.AddListener(() => Choose(RateAppDialogResult.Later));
        }

        protected override void OnRequestDisposed()
        {
            ClearListeners();
        }

        protected override void OnRequestEscaped()
        {
            Choose(RateAppDialogResult.Later);
        }

        private void Choose(RateAppDialogResult result)
        {
            ClearListeners();
            observer.OnNext(result);
            observer.OnCompleted();
        }

        private void ClearListeners()
        {
            rateButton.onClick.RemoveAllListeners();
            laterButton.onClick.RemoveAllListeners();
        }
    }

    public class RateAppDialogProvider : UserDialogProvider<RateAppDialogResult> { }

    public static class RateAppDialogExtension
    {
        // The answer; "rate" opens the app's store page
        public static IObservable<RateAppDialogResult> RequestRateApp(this IUserDialogManager manager)
        {
            // Asks with no parameters. Do runs its action on each result as it passes to the
            // subscriber, so nothing opens unless someone subscribes.
            return manager.Request<RateAppDialogResult>(null)
                .Do(result =>
                {
                    if (result == RateAppDialogResult.Rate)
                    {
                        // Built fresh on each Rate from the store service's link and the running
                        // app's config.
                        new com.talrelin.store.RateApp(new com.talrelin.store.StoreService(), new com.talrelin.store.AppConfigService()).OpenRateDialog();
                    }
                });
        }
    }
}
