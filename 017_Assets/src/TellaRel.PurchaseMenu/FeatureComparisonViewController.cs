/*
 * Connects the feature comparison screen to the screen flow. Initialize passes the features from
 * the manager's settings to the view and keeps an analytics callback, and each button ends the
 * screen with a matching next action.
 */
using System;
using System.Collections.Generic;

namespace TellaRel.PurchaseMenu
{
    public class FeatureComparisonViewController : ScreenController<FeatureComparisonView>
    {
        /// <summary>
        /// Optional; Continue skips the event when it is null.
        /// </summary>
        private Action<string, Dictionary<string, string>> logEvent;

        public void Initialize(List<AppIcon> icons, bool showCrossButton, bool hasFreeTrail, Action<string, Dictionary<string, string>> logEvent, string bundleId)
        {
            this.logEvent = logEvent;
            Screen.Initialize(icons, showCrossButton, hasFreeTrail, TellaRelManager.Instance.Settings.Features, bundleId);
        }

        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            // Unsubscribing first prevents duplicate handlers when the screen is launched again.
            Unsubscribe();
            Subscribe();
        }

        private void Subscribe()
        {
            Screen.OnContinue += Continue;
            Screen.OnClose += Close;
            Screen.OnBack += Back;
            Screen.OnAlreadyPurchasedSelected += GoToAlreadyPurchasedView;
        }

        private void Unsubscribe()
        {
            Screen.OnContinue -= Continue;
            Screen.OnClose -= Close;
            Screen.OnBack -= Back;
            Screen.OnAlreadyPurchasedSelected -= GoToAlreadyPurchasedView;
        }

        private void Continue()
        {
            // Only the continue button is logged, with null parameters.
            logEvent?.Invoke("Click Feature Comparison CTA", null);
            Finish(FeatureComparisonViewScreenCompletion.NextAction.Continue);
        }

        private void Close()
        {
            Finish(FeatureComparisonViewScreenCompletion.NextAction.Close);
        }

        private void Back()
        {
            Finish(FeatureComparisonViewScreenCompletion.NextAction.Back);
        }

        private void GoToAlreadyPurchasedView()
        {
            Finish(FeatureComparisonViewScreenCompletion.NextAction.GoToAlreadyPurchasedView);
        }

        private void Finish(FeatureComparisonViewScreenCompletion.NextAction next)
        {
            // Every exit passes through here, so handlers are removed before the completion is
            // delivered and later taps do nothing.
            Unsubscribe();
            Complete(new FeatureComparisonViewScreenCompletion(next));
        }
    }
}
