/*
 * Holds inspector-edited product ids for non-consumable in-app purchases on each platform, with
 * localized entries tagged by ISO currency codes and a list of retired ids. ToList flattens these
 * in order: iOS default, Android default, localized iOS, localized Android, then retired.
 */
using System;
using System.Collections.Generic;
using TellaRel.Service;
using UnityEngine;

[Serializable]
public class LocalizedIap
{
    public string ProductId;
    public IAPProductType ProductType;

    [Tooltip("List of currency codes that will override the default productId with this localized productId")]
    public List<string> IsoCurrencyCodes;
}

[Serializable]
public class NonConsumablesSettings
{
    [Header("iOS:")] 
    public string DefaultIosIapProductId = string.Empty;
    
    public List<LocalizedIap> LocalizedIosIaps = new List<LocalizedIap>();

    [Header("Android:")] 
    public string DefaultAndroidIapProductId = string.Empty;
    
    public List<LocalizedIap> LocalizedAndroidIaps = new List<LocalizedIap>();

    [Header("Retired IAP Product IDs")] 
    public List<string> RetiredIapProductId = new List<string>();

    /// <summary>
    /// Blank defaults are skipped, but localized and retired ids are added as they are, without a
    /// blank check or de-duplication, so an id can appear more than once.
    /// </summary>
    public List<string> ToList()
    {
        List<string> productIds = new List<string>();
        if (!string.IsNullOrWhiteSpace(DefaultIosIapProductId))
        {
            productIds.Add(DefaultIosIapProductId);
        }

        if (!string.IsNullOrWhiteSpace(DefaultAndroidIapProductId))
        {
            productIds.Add(DefaultAndroidIapProductId);
        }
        
        LocalizedIosIaps.ForEach(x => productIds.Add(x.ProductId));
        LocalizedAndroidIaps.ForEach(x => productIds.Add(x.ProductId));
        RetiredIapProductId.ForEach(x => productIds.Add(x));

        return productIds;
    }
}
