/*
 * Carries the plan screen's result: the NextAction to take and the purchased product, both exposed
 * read-only.
 */
using TellaRel.Service;
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    public class ChoosePlanViewScreenCompletion : ScreenCompletionDefault
    {
        public enum NextAction
        {
            Close,
            Continue,
            Back
        }

        NextAction next;
        IapProduct purchasedProduct;

        public NextAction Next => next;
        public IapProduct PurchasedProduct => purchasedProduct;

        /// <summary>
        /// Logs the chosen action on creation. purchasedProduct is stored as given, without any
        /// check.
        /// </summary>
        public ChoosePlanViewScreenCompletion(NextAction next, IapProduct purchasedProduct)
        {
            Debug.Log(string.Format("{0} complete with: {1}", nameof(ChoosePlanView), next));
            this.next = next;
            this.purchasedProduct = purchasedProduct;
        }
    }
}
