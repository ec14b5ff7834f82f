/*
 * Final result of the purchase flow: the place to go next, logged under the flow controller's name
 * when created and shown by ToString.
 */
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    public class PurchaseScreenCompletion : ScreenCompletionDefault
    {
        /// <summary>
        /// TellaRelPurchaseController turns each destination into a scene change; LoginOrSignup
        /// opens the login menu on its choose, log in or skip action.
        /// </summary>
        public enum Destinations
        {
            Game,
            Launchpad,
            Login,
            Signup,
            LoginOrSignup
        }

        private readonly Destinations destination;

        public Destinations Destination => destination;

        public PurchaseScreenCompletion(Destinations destination)
        {
            Debug.Log($"{nameof(PurchaseFlowController)} complete with: {destination}");
            this.destination = destination;
        }

        public override string ToString()
        {
            return $"{nameof(PurchaseScreenCompletion)}: {destination}";
        }
    }
}
