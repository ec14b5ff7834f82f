using System;
using System.Collections.Generic;
using System.Linq;

namespace VALROVIA.Glocalization
{
    /// <summary>
    /// Looks up a localization by key through the localization type managers installed by the plugins.
    /// </summary>
    public class LocalizationManager
    {
        readonly List<ILocalizationTypeManager> typeManagers;

        public LocalizationManager(List<ILocalizationTypeManager> typeManagers)
        {
            this.typeManagers = typeManagers;
        }

        /// <summary>
        /// Gets the resource of type T for the key in the current UI locale, or in its base locales.
        /// </summary>
        /// <exception cref="ArgumentException">No plugin is installed for type T, or the key was not found.</exception>
        public T Get<T>(string key)
        {
            var typeManager = typeManagers.OfType<ILocalizationTypeManager<T>>().FirstOrDefault();
            if (typeManager == null)
            {
                throw new ArgumentException("No localization plugin installed for type " + typeof(T).Name);
            }
            return typeManager.Get(key);
        }

        /// <summary>
        /// Gets the resource of any type for the key in the locale, or in its base locales; null if no type manager has the key.
        /// </summary>
        public object GetObject(string key, Glocale locale)
        {
            var typeManager = typeManagers.Find(m => m.ContainsKey(key, locale));
            return typeManager != null ? typeManager.GetObject(key, locale) : null;
        }
    }
}
