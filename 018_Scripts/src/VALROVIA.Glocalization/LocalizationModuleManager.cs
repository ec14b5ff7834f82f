using System;
using System.Collections.Generic;

namespace VALROVIA.Glocalization
{
    /// <summary>
    /// Loads the localization modules of the locales in use, and of their base locales, into the localization type managers.
    /// 
    /// Runs first of the locale handlers, so that the others find the bundles of the new locales.
    /// </summary>
    public class LocalizationModuleManager : ILocaleHandler, IPrioritizable
    {
        readonly List<ILocalizationTypeManager> typeManagers;
        readonly List<ILocalizationBundleParser> parsers;
        readonly HashSet<Glocale> loadedLocales = new HashSet<Glocale>();

        public int Priority { get { return int.MaxValue; } }

        public LocalizationModuleManager(List<ILocalizationTypeManager> typeManagers, List<ILocalizationBundleParser> parsers)
        {
            this.typeManagers = typeManagers;
            this.parsers = parsers;
        }

        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            Load(locale);
            Load(localeUI);
        }

        void Load(Glocale locale)
        {
            // A loaded locale has its base locales loaded already
            for (var _loc = locale; _loc != null && loadedLocales.Add(_loc); _loc = _loc.BaseLocale)
            {
                foreach (LocalizationModule module in _loc.LocalizationModules)
                {
                    Add(GetBundle(module), _loc);
                }
            }
        }

        ILocalizationBundle GetBundle(LocalizationModule module)
        {
            if (module.Mode == LocalizationBundleMode.Standard)
            {
                return module.Bundle;
            }
            var parser = parsers.Find(p => p.ExternalBundleFormat == module.ExternalBundleFormat);
            if (parser == null)
            {
                throw new ArgumentException("No parser installed for the " + module.ExternalBundleFormat + " format of bundle " + module.ExternalBundlePath);
            }
            return parser.Parse(module.ExternalBundlePath);
        }

        void Add(ILocalizationBundle bundle, Glocale locale)
        {
            var typeManager = typeManagers.Find(m => m.LocalizationType == bundle.LocalizationType);
            if (typeManager == null)
            {
                throw new ArgumentException("No localization plugin installed for the " + bundle.LocalizationType.Name + " bundle " + bundle.name);
            }
            // LocalizationTypeManager<T>.Add(ILocalizationBundle<T>, Glocale)
            typeManager.GetType().GetMethod("Add").Invoke(typeManager, new object[] { bundle, locale });
        }
    }
}
