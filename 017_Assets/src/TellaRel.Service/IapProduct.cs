/*
 * Serializable plan data from the backend's plan list, which the purchase code fills in later with
 * store fields.
 */
using System;

namespace TellaRel.Service
{
    [Serializable]
    public class IapProductFeature
    {
        public string name;
    }

    /// <summary>
    /// A plan from the backend (code, platform, features, discount), completed with the store's price and trial.
    /// </summary>
    [Serializable]
    public class IapProduct : ICloneable
    {
        public string planCode;
        public string platform;
        public IAPProductType productType;
        public IapProductFeature[] features;
        public int discountPercent;
        public string planIntervalUnit;
        public int planIntervalLength;
        public string trialIntervalUnit;
        public int trialIntervalLength;
        public float localizedPrice;
        public string localizedPriceString;
        public string isoCurrencyCode;

        /// <summary>
        /// Copies every field with MemberwiseClone, then gives the copy its own features array, so
        /// replacing an entry in one array leaves the other unchanged. The IapProductFeature
        /// objects themselves stay shared, and a null features array stays null.
        /// </summary>
        public object Clone()
        {
            var clone = (IapProduct) MemberwiseClone();
            clone.features = (IapProductFeature[]) features?.Clone();
            return clone;
        }
    }
}
