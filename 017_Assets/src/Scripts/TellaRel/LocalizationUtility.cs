/*
 * Provides display helpers driven by the current culture and the Unity Localization selected
 * locale. GetLocalizedPricingString relies on GetCurrencySymbol, which scans every culture's
 * RegionInfo for an ISO currency code. The other methods map the selected locale to language codes
 * or build a month-and-day format string from the user's short date pattern. Nothing is cached, so
 * each call recomputes its result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace TellaRel
{
    public class LocalizationUtility
    {
        public static string GetCurrencySymbol(string ISOCurrencySymbol)
        {
            // Builds a RegionInfo for every specific, named culture. Cultures whose name
            // RegionInfo rejects become null and are filtered out. The symbol of the first region
            // matching the ISO code, in GetCultures order, is returned. Several regions can share
            // a code such as EUR, and only the first one found supplies the symbol.
            string currency = CultureInfo.GetCultures(CultureTypes.AllCultures)
                .Where(c => !c.IsNeutralCulture && c.Name.Length > 0)
                .Select(culture =>
                {
                    try
                    {
                        return new RegionInfo(culture.Name);
                    }
                    catch
                    {
                        return null;
                    }
                })
                .Where(ri => ri != null && ri.ISOCurrencySymbol == ISOCurrencySymbol)
                .Select(ri => ri.CurrencySymbol)
                .FirstOrDefault();

            // An unknown code is logged and turned into an empty string rather than null, so
            // callers can still concatenate the result.
            if (currency == null)
            {
                Debug.LogException(
                    new Exception("SubscriptionButton.GetCurrencySymbol can't find regionInfo for ISOCurrencySymbol:" +
                                  ISOCurrencySymbol));
                currency = "";
            }

            return currency;
        }

        public static string GetApplicationLanguageCode()
        {
            return UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale.Identifier.Code;
        }

        public static string GetItunesLanguageCodeForSelectedLocale()
        {
            // Keys are compared case-sensitively against the locale code, so only the exact code
            // "pt-BR" maps to "pt-br". Any code not listed, for example "sv", falls back to
            // "en-us".
            var langMapping = new Dictionary<string, string>
            {
                {"en", "en-us"},
                {"fr", "fr-fr"},
                {"de", "de-de"},
                {"it", "it-it"},
                {"ja", "ja-jp"},
                {"nb", "no-no"},
                {"pl", "pl-pl"},
                {"pt-BR", "pt-br"},
                {"es", "es-es"},
                {"tr", "tr-tr"},
                {"nl", "nl-nl"}
            };

            if (langMapping.ContainsKey(UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale.Identifier.Code))
            {
                return langMapping[UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale.Identifier.Code];
            }
            else
            {
                return "en-us";
            }
        }

        public static string GetLocalizedPricingString(string isoCurrencyCode, string localizedPriceString,
            float localizedPrice)
        {
            string localPrice = string.Empty;

            // An empty store string yields an empty result without looking up the symbol.
            if (localizedPriceString.Length > 0)
            {
                string currencySymbol = GetCurrencySymbol(isoCurrencyCode);
                // The store string is only used to decide whether the symbol goes in front. If the
                // symbol lookup returned "", IndexOf returns 0 and the bare number is printed.
                // Example: "$4.99" with USD gives "$4.99". "4,99 €" with EUR puts the symbol after
                // the number, with no space. The decimal separator comes from the current culture.
                if (localizedPriceString.IndexOf(currencySymbol) == 0)
                {
                    localPrice = String.Format("{0}{1:0.00}", currencySymbol, localizedPrice);
                }
                else
                {
                    localPrice = String.Format("{0:0.00}{1}", localizedPrice, currencySymbol);
                }
            }

            return localPrice;
        }

        public static string GetShortMonthDayString(DateTime date)
        {
            //    ShortDatePattern:
            //        M/d/yyyy   - en-US
            //        dd.MM.yyyy - fr-FR
            //        MM/dd/yyyy - ja-JP

            var shortDate = CultureInfo.CurrentCulture.DateTimeFormat
                .ShortDatePattern; // this returns string that defines the users system preffered shortdatepattern.

            // The year parts are stripped, along with any leading or trailing '/'. Dots are not
            // trimmed here; they are turned into spaces below. Trace for "dd.MM.yyyy": first
            // "dd.MM.", then "dd MM", then "dd MMMM", then "dd. MMMM". For "M/d/yyyy" the steps
            // are "M/d", then "MMMM d", then "MMMM d." (for example "March 5.").
            if (shortDate.Contains("y"))
            {
                shortDate = shortDate.Replace("y", "").TrimStart('/').TrimEnd('/');
            }

            if (shortDate.Contains("Y"))
            {
                shortDate = shortDate.Replace("Y", "").TrimStart('/').TrimEnd('/');
            }

            shortDate = shortDate.Replace("/", " ").Replace(".", " ").Trim();

            // The else-if keeps an existing "MM" from being expanded twice into eight M's.
            if (shortDate.Contains("MM"))
            {
                shortDate = shortDate.Replace("MM", "MMMM");
            }
            else if (shortDate.Contains("M"))
            {
                shortDate = shortDate.Replace("M", "MMMM");
            }

            if (shortDate.Contains("dd"))
            {
                shortDate = shortDate.Replace("dd", "dd.");
            }
            else if (shortDate.Contains("d"))
            {
                shortDate = shortDate.Replace("d", "d.");
            }

            return date.ToString(shortDate);
        }
    }
}
