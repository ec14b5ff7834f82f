/*
 * Contracts around applying localization to objects. A localizer is initialized and then applies a
 * locale through a LocalizationManager, and callback receivers are called before and after that
 * pass. Per-component hooks are keyed by component type, objects expose their localized fields,
 * providers supply modules per locale, and IPrioritizable carries an integer priority.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Glocalization
{
    public interface ILocalizer
    {
        void Initialize();
        void Localize(Glocale locale, LocalizationManager localizationManager, bool force = false);
    }

    public interface ILocalizerCallbackReceiver
    {
        void OnBeforeLocalize(Glocale locale, Localizer localizer, LocalizationManager localizationManager);
        void OnAfterLocalize(Glocale locale, Localizer localizer, LocalizationManager localizationManager);
    }

    public interface IComponentLocalizer
    {
        Type ComponentType { get; }
        void BeforeLocalize(ILocalizer localizer, Component component);
        void AfterLocalize(ILocalizer localizer, Component component);
    }

    public interface ILocalizable
    {
        IEnumerable<LocalizedField> LocalizedFields { get; }
    }

    public interface ILocalizationModuleProvider
    {
        IEnumerable<LocalizationModule> GetLocalizationModules(Glocale locale);
    }

    public interface IPrioritizable
    {
        int Priority { get; }
    }
}
