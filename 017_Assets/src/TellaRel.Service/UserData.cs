/*
 * Parsed user data, plus the checks that the access and purchase code runs on it.
 */
using System;
using System.Linq;
using TellaRel.StudentPass;

namespace TellaRel.Service
{
    /// <summary>
    /// What the backend knows about the user: the account, its subscriptions and one-time purchases, and the
    /// feature coupons (student passes) it redeemed. Access is only what these grant.
    /// </summary>
    [Serializable]
    public class UserData
    {
        public User user;
        public UserSubscription[] subscriptions;
        public StudentPassFeatureCoupon[] featureCoupons;

        /// <summary>
        /// True when a valid subscription lists the feature, or when the coupon chosen by
        /// GetValidStudentPassFeatureCoupon lists it. A null subscriptions array counts as empty.
        /// </summary>
        public bool HasAccessToFeature(string featureName)
        {
            return (subscriptions != null && subscriptions.Any(subscription => subscription.Includes(featureName)))
                   || (GetValidStudentPassFeatureCoupon()?.Includes(featureName) ?? false);
        }

        /// <summary>
        /// Keeps the active coupons whose type is STUDENT_PASS and returns the one with the latest
        /// validUntil. Example: two passes valid until 1000 and 2000, both still in the future,
        /// give the 2000 one. The result is null when featureCoupons is null or no coupon
        /// qualifies.
        /// </summary>
        public StudentPassFeatureCoupon GetValidStudentPassFeatureCoupon()
        {
            return featureCoupons?
                .Where(coupon => coupon.featureCoupon?.type == StudentPassFeatureCoupon.StudentPassType && coupon.IsActive())
                .OrderByDescending(coupon => coupon.validUntil)
                .FirstOrDefault();
        }

        /// <summary>
        /// Throws unless there is a user with a non-empty uuid whose type is not stub.
        /// </summary>
        public void VerifyIsSocialUser()
        {
            if (user == null || string.IsNullOrEmpty(user.uuid) || user.IsStub())
            {
                throw new InvalidOperationException("The user is not logged in with an account.");
            }
        }

        /// <summary>
        /// Any subscription marked valid counts here, whatever its features, including free ones.
        /// </summary>
        public void VerifyNotAlreadySubscribed()
        {
            if (subscriptions != null && subscriptions.Any(subscription => subscription.valid))
            {
                throw new InvalidOperationException("The user already has a valid subscription.");
            }
        }
    }
}
