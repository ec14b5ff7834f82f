using System;
using TellaRel.Service;
using UnityEngine.Purchasing;

namespace TellaRel.PurchaseMenu
{
    // A purchase that failed without charging the user: the user may pick a plan and try again.
    public class RecoverablePurchaseException : Exception
    {
        public IapProduct Plan { get; }
        public PurchaseFailureReason Reason { get; }

        public RecoverablePurchaseException(IapProduct plan, PurchaseFailureReason reason, string message) : base(message)
        {
            Plan = plan;
            Reason = reason;
        }
    }
}
