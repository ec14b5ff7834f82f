/*
 * Completion result of the selling-points screen; PurchaseFlowController switches on its
 * NextAction to choose the next screen.
 */
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    public class SellingPointsViewScreenCompletion : ScreenCompletionDefault
    {
        private NextAction next;
        public NextAction Next => next;

        public SellingPointsViewScreenCompletion(NextAction next)
        {
            Debug.Log($"{nameof(SellingPointsView)} complete with: {next}");
            this.next = next;
        }

        public enum NextAction
        {
            Close,
            Continue,
            GoToAlreadyPurchasedView
        }
    }
}
