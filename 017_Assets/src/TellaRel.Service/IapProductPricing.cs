/*
 * A discount per plan code, where the percent arrives as text.
 */
using System;

namespace TellaRel.Service
{
    [Serializable]
    public class IapProductPricing
    {
        public string planCode;
        public string discountPercent;
    }
}
