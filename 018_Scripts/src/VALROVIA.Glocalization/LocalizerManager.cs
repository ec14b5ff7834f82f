using System.Collections.Generic;

namespace VALROVIA.Glocalization
{
    /// <summary>
    /// Localizes the registered localizers in the UI locale, whenever it is set.
    /// 
    /// Runs last of the locale handlers, once the bundles of the new locale are loaded.
    /// </summary>
    public class LocalizerManager : ILocaleHandler, IPrioritizable
    {
        readonly LocalizationManager localizationManager;
        readonly List<ILocalizer> localizers = new List<ILocalizer>();
        Glocale localeUI;

        public int Priority { get { return int.MinValue; } }

        public LocalizerManager(LocalizationManager localizationManager)
        {
            this.localizationManager = localizationManager;
        }

        public void RegisterLocalizer(ILocalizer localizer)
        {
            localizers.Add(localizer);
            localizer.Initialize();
            if (localeUI != null)
            {
                localizer.Localize(localeUI, localizationManager);
            }
        }

        public void UnregisterLocalizer(ILocalizer localizer)
        {
            localizers.Remove(localizer);
        }

        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            this.localeUI = localeUI;
            foreach (ILocalizer localizer in localizers)
            {
                localizer.Localize(localeUI, localizationManager);
            }
        }
    }
}
