using System;

namespace TellaRel.Service
{
    /// <summary>
    /// The plans endpoint's answer; "mobile.family-plans" and "mobile.pricing" are renamed before parsing.
    /// </summary>
    [Serializable]
    public class PlansRequestResponse
    {
        [Serializable]
        public class Content
        {
            public IapProduct[] mobile_family_plans;
            public IapProductPricing[] mobile_pricing;
        }

        public Content content;
    }
}
