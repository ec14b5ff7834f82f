/*
 * Serializable holder for an iOS product's store metadata: prices and currency, localized title
 * and description, introductory price details, and subscription periods whose unit is one of the
 * TimeUnit values.
 */
using System;
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    [Serializable]
    public class IOSProductMetadata
    {
        public enum TimeUnit
        {
            Days,
            Weeks,
            Months,
            Years
        }
        
        public int subscriptionNumberOfUnits;
        public string localizedPrice;
        public string isoCurrencyCode;
        public string localizedPriceString;
        public string localizedTitle;
        public string localizedDescription;

        public string introductoryPrice;
        public string introductoryPriceLocale;
        public int introductoryPriceNumberOfPeriods;
        
        public int numberOfUnits;
        
        public TimeUnit unit;
        public TimeUnit subscriptionPeriodUnit;
    }
}
