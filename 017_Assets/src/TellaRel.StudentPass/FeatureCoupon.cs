/*
 * The coupon inside a redeemed student pass: its type, the features it unlocks and its redemption
 * terms.
 */
using System;
using TellaRel.Service;

namespace TellaRel.StudentPass
{
    [Serializable]
    public class FeatureCoupon
    {
        public string id;
        public string type;
        public IapProductFeature[] features;
        public int remainingRedemptions;
        public int redemptionLength;
        public string redemptionUnit;
        public bool trial;
    }
}
