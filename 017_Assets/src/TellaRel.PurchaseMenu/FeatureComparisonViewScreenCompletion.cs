/*
 * Carries the button that ended the feature comparison screen as a next action.
 */
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    public class FeatureComparisonViewScreenCompletion : ScreenCompletionDefault
    {
        public enum NextAction
        {
            Close,
            Continue,
            GoToAlreadyPurchasedView,
            Back
        }

        private readonly NextAction next;

        public NextAction Next => next;

        /// <summary>
        /// Logging happens in the constructor, so each completion created writes one log line.
        /// </summary>
        public FeatureComparisonViewScreenCompletion(NextAction next)
        {
            Debug.Log($"{nameof(FeatureComparisonView)} complete with: {next}");
            this.next = next;
        }
    }
}
