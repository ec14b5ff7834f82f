/*
 * Contracts for a locale picker UI: a menu holding buttons keyed by culture name, a launcher
 * button, and a controller that is also a locale handler and is given both views. Every selection
 * is reported through the LocaleEvent delegate, which carries only the culture name string, not a
 * Glocale.
 */
using UnityEngine;

namespace VALROVIA.Glocalization
{
    public delegate void LocaleEvent(string cultureName);

    public interface ILocaleSelectionMenu : valrovia.ViewSystem.IView
    {
        event LocaleEvent onLocaleSelected;
        string Title { get; set; }
        void AddLocaleSelectionButton(string cultureName, string label, Sprite flag);
        bool ContainsLocaleSelectionButton(string cultureName);
        void RemoveLocaleSelectionButton(string cultureName);
        void ClearLocaleSelectionButtons();
    }

    public interface ILocaleSelectionMenuButton : valrovia.ViewSystem.IView
    {
        event LocaleEvent onLocaleSelected;
        string CultureName { get; set; }
        Sprite Flag { get; set; }
        string Label { get; set; }
    }

    public interface ILocaleSelectionMenuController : ILocaleHandler
    {
        void SetLocaleChoiceMenu(ILocaleSelectionMenu localeSelectionMenu);
        void SetLocaleChoiceMenuLauncher(ILocaleSelectionMenuButton localeSelectionMenuButton);
    }
}
