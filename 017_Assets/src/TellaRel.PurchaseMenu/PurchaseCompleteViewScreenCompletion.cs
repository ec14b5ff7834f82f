/*
 * Carries which button ended the purchase complete screen, as a next action.
 */
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    public class PurchaseCompleteViewScreenCompletion : ScreenCompletionDefault
    {
        public enum NextAction
        {
            Close,
            StartPlaying,
            Login,
            Signup,
            ViewLearningApps
        }

        private readonly NextAction next;

        public NextAction Next => next;

        /// <summary>
        /// Logs the chosen action once, when the completion is created.
        /// </summary>
        public PurchaseCompleteViewScreenCompletion(NextAction next)
        {
            Debug.Log($"{nameof(PurchaseCompleteView)} complete with: {next}");
            this.next = next;
        }
    }
}
