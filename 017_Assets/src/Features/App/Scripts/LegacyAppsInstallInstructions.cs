/*
 * Holds inspector-set details about a legacy app (icon resource path, app and company names) and
 * one flag, all exposed through read-only properties.
 */
using System;
using UnityEngine;

namespace TellaRel
{
    [Serializable]
    public class LegacyAppsInstallInstructions
    {
        /// <summary>
        /// Defaults to true, so instructions show unless unticked.
        /// </summary>
        [SerializeField] bool showInstructionsOnRestorePurchases = true;
        [SerializeField] string legacyAppIconResourcePath;
        [SerializeField] string legacyAppName;
        [SerializeField] string legacyCompanyName;

        public bool ShowInstructionsOnRestorePurchases => showInstructionsOnRestorePurchases;
        public string LegacyAppIconResourcePath => legacyAppIconResourcePath;
        public string LegacyAppName => legacyAppName;
        public string LegacyCompanyName => legacyCompanyName;
    }
}
