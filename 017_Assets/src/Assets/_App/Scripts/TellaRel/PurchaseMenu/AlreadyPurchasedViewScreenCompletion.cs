/*
 * Wraps the already-purchased panel's outcome as a NextAction value that is fixed and logged at
 * construction, for the code that consumes the screen's completion.
 */
using System;
using UnityEngine;

namespace TellaRel.PurchaseMenu{
    public class AlreadyPurchasedViewScreenCompletion : ScreenCompletionDefault
    {
        private NextAction next;

        public enum NextAction
        {
            Close,
            GoToLogin,
            CompleteAndGoToLoginOrSignup,
            Back
        }

        public NextAction Next
        {
            get { return next; }
        }

        public AlreadyPurchasedViewScreenCompletion(NextAction next)
        {
            Debug.Log(String.Format("{0} complete with: {1}", nameof(ChoosePlanView), next));
            this.next = next;
        }
    }
}
