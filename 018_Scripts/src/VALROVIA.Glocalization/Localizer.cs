using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization
{
    /// <summary>
    /// Sets the localized fields of the components of its game object, in the UI locale, while enabled.
    /// </summary>
    public class Localizer : MonoBehaviour, ILocalizer, ILocalizable
    {
        [SerializeField] List<LocalizedField> localizedFields = new List<LocalizedField>();
        [Inject] LocalizerManager localizerManager = null;
        Glocale localizedLocale = null;

        public IEnumerable<LocalizedField> LocalizedFields { get { return localizedFields; } }

        void OnEnable()
        {
            localizerManager.RegisterLocalizer(this);
        }

        void OnDisable()
        {
            localizerManager.UnregisterLocalizer(this);
        }

        /// <summary>
        /// Forgets the last localization, so that the next one applies.
        /// </summary>
        public void Initialize()
        {
            localizedLocale = null;
        }

        public void Localize(Glocale locale, LocalizationManager localizationManager, bool force = false)
        {
            if (locale == localizedLocale && !force)
            {
                return;
            }
            foreach (LocalizedField localizedField in localizedFields)
            {
                localizedField.SetValue(localizationManager.GetObject(localizedField.Key, locale));
            }
            localizedLocale = locale;
        }
    }
}
