/*
 * Serializable plan code and price of a one-time purchase, copied from a store product for
 * display.
 */
using System;

namespace TellaRel.PurchaseMenu
{
    [Serializable]
    public class NonConsumableIAPViewData
    {
        public string planCode;
        public string localizedPriceString;
        public float localizedPrice;
        public string isoCurrencyCode;
    }
}
