/*
 * Text localization: LocalizationText pairs a key with a string, and LocalizationTextBundle is an
 * asset holding a list of them. The parser can also fill a bundle at runtime through AddText.
 * LocalizationTextManager serves the entries through the shared type manager logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Core.Framework;
using VALROVIA.Glocalization;

namespace VALROVIA.Glocalization.Plugin
{
    [Serializable]
    public class LocalizationText : Localization<string>
    {
        /// <summary>
        /// TextArea shows the value in the inspector as a multi-line box, 1 to 10 lines tall.
        /// </summary>
        [SerializeField]
        [TextArea(1,10)]
        private string resource;
        public override string Resource { get { return resource; } }
        public LocalizationText(string key, string resource)
        {
            this.key = key;
            this.resource = resource;
        }
    }

    [CreateAssetMenu(order = 2, fileName = "LocalizationTextBundle", menuName = "TalreLin/Glocalization/Create LocalizationTextBundle")]
    public class LocalizationTextBundle : LocalizationBundle<string>
    {
        [SerializeField]
        List<LocalizationText> localizations = new List<LocalizationText>();
        public override IEnumerable<ILocalization<string>> Localizations
        {
            get { return localizations.Select(l => l); }
        }

        public void AddText(string key, string text)
        {
            // No duplicate check here; the parser tests ContainsKey before calling this.
            localizations.Add(new LocalizationText(key, text));
        }

        public bool ContainsKey(string key)
        {
            // Linear scan with ordinal string comparison.
            return localizations.Find(l => l.Key == key) != null;
        }
    }

    public class LocalizationTextManager : LocalizationTypeManager<string>
    {
        public override Type LocalizationBundleType { get { return typeof(LocalizationTextBundle); } }
    }
}
