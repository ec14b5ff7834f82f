/*
 * Settings for one fake store product. ToProduct builds a Unity IAP ProductDefinition from the id
 * and type and ProductMetadata from the price, title, description and currency, then wraps both in
 * a Product, passing null as the third argument.
 */
using System;
using UnityEngine.Purchasing;

namespace TellaRel.Testing
{
    // A store product for StoreStub, set up in the test settings.
    [Serializable]
    public class ProductStub
    {
        public bool enabled;
        public string id;
        public ProductType type;
        public string localizedPriceString;
        public decimal localizedPrice;
        public string isoCurrencyCode;
        public string title;
        public string description;

        public Product ToProduct()
        {
            var definition = new ProductDefinition(id, type);
            var metadata = new ProductMetadata(localizedPriceString, title, description, isoCurrencyCode, localizedPrice);
            return new Product(definition, metadata, null);
        }
    }
}
