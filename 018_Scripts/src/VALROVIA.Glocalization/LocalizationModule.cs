using System;
using UnityEngine;
using VALROVIA.Glocalization.Plugin;

namespace VALROVIA.Glocalization
{
    /// <summary>
    /// One bundle of a locale: a bundle asset (standard mode), or an external resource read by the parser of its format.
    /// </summary>
    [Serializable]
    public class LocalizationModule
    {
        [SerializeField] LocalizationBundleMode mode = LocalizationBundleMode.Standard;
        [SerializeField] LocalizationBundle bundle = null;
        [Tooltip("The ExternalBundleFormat of the parser, e.g. DotProperties")]
        [SerializeField] string externalBundleFormat = null;
        [Tooltip("The Resources path of the external bundle")]
        [SerializeField] string externalBundlePath = null;

        public LocalizationBundleMode Mode { get { return mode; } }
        public ILocalizationBundle Bundle { get { return bundle as ILocalizationBundle; } }
        public string ExternalBundleFormat { get { return externalBundleFormat; } }
        public string ExternalBundlePath { get { return externalBundlePath; } }
    }
}
