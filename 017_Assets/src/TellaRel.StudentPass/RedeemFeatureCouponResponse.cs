/*
 * A serializable holder of one FeatureCoupon, read from JSON.
 */
using System;

namespace TellaRel.StudentPass
{
    [Serializable]
    public class RedeemFeatureCouponResponse
    {
        public FeatureCoupon featureCoupon;
    }
}
