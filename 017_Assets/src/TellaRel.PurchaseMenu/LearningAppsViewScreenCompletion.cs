/*
 * Carries which button ended the learning apps screen.
 */
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    public class LearningAppsViewScreenCompletion : ScreenCompletionDefault
    {
        public enum NextAction
        {
            Close,
            Continue
        }

        private readonly NextAction next;

        public NextAction Next => next;

        /// <summary>
        /// Logs the chosen action once, when the completion is created.
        /// </summary>
        public LearningAppsViewScreenCompletion(NextAction next)
        {
            Debug.Log($"{nameof(LearningAppsView)} complete with: {next}");
            this.next = next;
        }
    }
}
