using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    public static class PurchaseUtility
    {
        // Store product ids are unique per developer account, so each app's ids start with its bundle id.
        private static string PlanNamePrefix => Application.identifier + ".";

        public static string PrependPrefixToPlanName(string planName)
        {
            if (string.IsNullOrEmpty(planName) || planName.StartsWith(PlanNamePrefix))
            {
                return planName;
            }

            return PlanNamePrefix + planName;
        }
    }
}
