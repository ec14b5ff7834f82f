/*
 * Filter passes every product that isn't a non-consumable and keeps only the single non-consumable
 * chosen by GetNonConsumableToOffer, which finds products through Find with the bundle-id prefix
 * added.
 */
using System.Collections.Generic;
using System.Linq;
using TellaRel.Service;
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    // Picks the one-time purchase to offer: the platform's product localized for the store's currency, else its default.
    // Retired products stay known to the store (so they restore) but are never offered.
    public class IAPLocalizationFilter
    {
        private readonly NonConsumablesSettings settings;

        public IAPLocalizationFilter(NonConsumablesSettings settings)
        {
            this.settings = settings;
        }

        public IEnumerable<IapProduct> Filter(IEnumerable<IapProduct> products)
        {
            // Materialized once, so the sequence is read a single time for both the choice and the
            // filter.
            var productList = products.ToList();
            var offered = GetNonConsumableToOffer(productList);
            // If no non-consumable is chosen, offered is null and every non-consumable is dropped.
            return productList.Where(x => x.productType != IAPProductType.NonConsumable || x == offered);
        }

        public IapProduct GetNonConsumableToOffer(IEnumerable<IapProduct> products)
        {
            var productList = products.ToList();
            var isAndroid = Application.platform == RuntimePlatform.Android;
            var defaultProductId = isAndroid ? settings.DefaultAndroidIapProductId : settings.DefaultIosIapProductId;
            var localizedIaps = isAndroid ? settings.LocalizedAndroidIaps : settings.LocalizedIosIaps;

            var defaultProduct = Find(productList, defaultProductId);
            // The currency comes from the default product, or from the first product of any type
            // when the default is missing.
            var isoCurrencyCode = (defaultProduct ?? productList.FirstOrDefault())?.isoCurrencyCode;
            // Entries without a currency list are skipped and the first match wins; for example, a
            // default priced in EUR selects the first entry listing EUR.
            var localizedIap = localizedIaps.FirstOrDefault(x => x.IsoCurrencyCodes != null && x.IsoCurrencyCodes.Contains(isoCurrencyCode));

            // A matched entry whose product isn't among the products falls back to the default,
            // which may itself be null.
            return (localizedIap != null ? Find(productList, localizedIap.ProductId) : null) ?? defaultProduct;
        }

        private static IapProduct Find(IEnumerable<IapProduct> products, string productId)
        {
            // Blank ids never match.
            if (string.IsNullOrWhiteSpace(productId))
            {
                return null;
            }

            // Ids in settings may be given with or without the bundle prefix; the prefix is added
            // only when missing.
            var planCode = PurchaseUtility.PrependPrefixToPlanName(productId);
            return products.FirstOrDefault(x => x.productType == IAPProductType.NonConsumable && x.planCode == planCode);
        }
    }
}
