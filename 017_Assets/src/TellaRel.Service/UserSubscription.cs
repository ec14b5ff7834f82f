/*
 * A subscription or purchase the user holds; Includes requires it to be valid and to list the
 * feature by an exact, case-sensitive name.
 */
using System;
using System.Linq;

namespace TellaRel.Service
{
    [Serializable]
    public class UserSubscription
    {
        public string planName;
        public string planCode;
        public bool valid;
        public bool free;
        public IapProductFeature[] features;

        public bool Includes(string featureName)
        {
            return valid && features != null && features.Any(feature => feature.name == featureName);
        }
    }
}
