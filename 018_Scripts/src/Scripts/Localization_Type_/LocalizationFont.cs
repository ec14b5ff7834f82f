/*
 * Font localization: a serializable key and font pair, a bundle asset listing them, and a manager
 * serving them through the shared type manager logic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Framework;
using VALROVIA.Glocalization;

namespace VALROVIA.Glocalization.Plugin
{
    [Serializable]
    public class LocalizationFont : Localization<Font>
    {
        /// <summary>
        /// There is no constructor, so entries come only from serialized data.
        /// </summary>
        [SerializeField]
        private Font resource;
        public override Font Resource { get { return resource; } }
    }

    [CreateAssetMenu(order = 2, fileName = "LocalizationFontBundle", menuName = "TalreLin/Glocalization/Create LocalizationFontBundle")]
    public class LocalizationFontBundle : LocalizationBundle<Font>
    {
        [SerializeField]
        List<LocalizationFont> localizations;
        public override IEnumerable<ILocalization<Font>> Localizations
        {
            // The list is returned as is, through IEnumerable covariance, with no copy or
            // projection.
            get { return localizations; }
        }
    }

    public class LocalizationFontManager : LocalizationTypeManager<Font>
    {
        public override Type LocalizationBundleType { get { return typeof(LocalizationFontBundle); } }
    }
}
