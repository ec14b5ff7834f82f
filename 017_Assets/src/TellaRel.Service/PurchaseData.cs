/*
 * An immutable record of one store purchase: the store product ID, its receipt string and its
 * Unity IAP product type, all set once in the constructor.
 */
using UnityEngine.Purchasing;

namespace TellaRel.Service
{
    public class PurchaseData
    {
        public readonly string iapProductID;
        public readonly string receipt;
        public readonly ProductType productType;

        public PurchaseData(string iapProductID, string receipt, ProductType productType)
        {
            this.iapProductID = iapProductID;
            this.receipt = receipt;
            this.productType = productType;
        }
    }
}
