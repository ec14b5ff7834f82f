using System;
using System.Linq;

namespace TellaRel.StudentPass
{
    /// <summary>
    /// A feature coupon the user redeemed, valid until <see cref="validUntil"/> (Unix time in milliseconds).
    /// </summary>
    [Serializable]
    public class StudentPassFeatureCoupon
    {
        public const string StudentPassType = "STUDENT_PASS";

        public FeatureCoupon featureCoupon;
        public long redeemedAt;
        public long validUntil;

        public bool IsActive()
        {
            return featureCoupon != null && validUntil > DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public bool Includes(string featureName)
        {
            return IsActive() && featureCoupon.features != null && featureCoupon.features.Any(feature => feature.name == featureName);
        }
    }
}
