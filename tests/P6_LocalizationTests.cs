/*
 * Builds a scene with the glocalization installer, its text, sprite, font and audio plug-in
 * installers, a locale selection menu with its launcher button, and a title whose text a Localizer
 * fills from a key. The first test reads the menu's button labels and the title, then picks
 * locales through the launcher and a click on the matching button, checking that the launcher, the
 * title and a direct lookup follow. The second checks that unknown locales and keys and a repeated
 * handler registration are rejected, and what a registered handler hears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VALROVIA.Glocalization;
using VALROVIA.Glocalization.Plugin;
using Xunit;
using Zenject;

namespace Tests
{
    public class P6_LocalizationTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so these fields, filled by Scene, never carry
        /// over between tests.
        /// </summary>
        SceneContext context;
        Transform buttons;
        Text title, launcherLabel;

        // The scene: glocalization and its four plug-ins on the context, the locale menu with its launcher and a localized title.
        void Scene() => Play.Scene(() =>
        {
            GameObject go = Scenes.Object("Context");
            var installer = go.AddComponent<GlocalizationMonoInstaller>();
            Scenes.Set(installer, "localeSettings", Resources.Load<LocaleSettings>("Glocalization/LocaleSettings"));
            go.AddComponent<LocalizationTextPluginMonoInstaller>();
            go.AddComponent<LocalizationSpritePluginMonoInstaller>();
            go.AddComponent<LocalizationFontPluginMonoInstaller>();
            go.AddComponent<LocalizationAudioPluginMonoInstaller>();
            context = go.AddComponent<SceneContext>();
            context.Installers = new MonoInstaller[] { installer };

            Transform canvas = Scenes.Object("Canvas").transform;
            // The menu fills Buttons with clones of this prefab, one per locale, which the tests
            // read back by their children.
            LocaleSelectionMenuButton prefab = Host.Asset(() => Button(new GameObject("LocaleButton"), out _));
            LocaleSelectionMenuButton launcher = Button(Scenes.Object("Launcher", canvas), out launcherLabel);
            GameObject menuObject = Scenes.Object("Menu", canvas);
            var menu = menuObject.AddComponent<LocaleSelectionMenu>();
            title = Scenes.Object("Title", menuObject.transform).AddComponent<Text>();
            // The field tells the Localizer to write the string for the key into the title's text
            // property.
            var field = Scenes.Set(Scenes.Set(new LocalizedField(), "component", title), "key", "Glocalization.LocaleSelectionMenu.Title");
            Scenes.Set(Scenes.Set(field, "memberType", LocalizedFieldMemberType.Property), "memberName", "text");
            Scenes.Set(title.gameObject.AddComponent<Localizer>(), "localizedFields", new List<LocalizedField> { field });
            buttons = Scenes.Object("Buttons", menuObject.transform).transform;
            Scenes.Set(menu, "localeSelectionButtonPrefab", prefab);
            Scenes.Set(menu, "titleText", title);
            Scenes.Set(menu, "container", buttons);
            Scenes.Set(menu, "closeButton", Scenes.Object("Close", menuObject.transform).AddComponent<Button>());
            // The menu starts hidden; tapping the launcher opens it.
            Scenes.Set(menu, "invisibleOnStart", true);
            var controller = Scenes.Object("LocaleMenuController").AddComponent<LocaleSelectionMenuController>();
            Scenes.Set(controller, "myLocaleChoiceMenu", menu);
            Scenes.Set(controller, "myLocaleChoiceMenuLauncher", launcher);
        });

        /// <summary>
        /// Builds a LocaleSelectionMenuButton with its Button, Image and a child "Label" Text,
        /// handing the label out so the launcher's can be checked.
        /// </summary>
        static LocaleSelectionMenuButton Button(GameObject go, out Text label)
        {
            var button = go.AddComponent<LocaleSelectionMenuButton>();
            Scenes.Set(button, "button", go.AddComponent<Button>());
            Scenes.Set(button, "image", go.AddComponent<Image>());
            Scenes.Set(button, "text", label = Scenes.Object("Label", go.transform).AddComponent<Text>());
            return button;
        }

        void Choose(string cultureName)
        {
            // The tap opens the menu; the button for the culture is then found by CultureName, and
            // Single fails if there is none or more than one.
            new Commands(TextWriter.Null).Run("tap Canvas/Launcher");
            GameObject button = buttons.Cast<Transform>().Select(b => b.GetComponent<LocaleSelectionMenuButton>()).Single(b => b.CultureName == cultureName).gameObject;
            // The click goes straight to the button's pointer click handler rather than through a
            // screen tap.
            ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            // Two frames let the launcher label and the title pick up the new locale.
            Host.RunFrames(2);
        }

        [Fact]
        public void P6_Localization_MenuListsTheLocales_AndAChoiceChangesTheLookups()
        {
            Scene();
            Host.RunFrames(2);
            var localization = context.Container.Resolve<LocalizationManager>();
            // Labels come in child order, each the locale's display name.
            Assert.Equal(new[] { "English", "English (UK)", "Français" }, buttons.Cast<Transform>().Select(b => b.Find("Label").GetComponent<Text>().text));
            Assert.Equal("English", launcherLabel.text);
            Assert.Equal("Choose your language", title.text);
            // Get reads the key for the current locale directly, without the Localizer.
            Assert.Equal("Color", localization.Get<string>("Glocalization.Color"));

            Choose("fr");
            Assert.Equal("Français", launcherLabel.text);
            Assert.Equal("Choisis ta langue", title.text);
            Assert.Equal("Couleur", localization.Get<string>("Glocalization.Color"));

            // en-GB has its own colour and takes the rest from its base locale, en
            Choose("en-GB");
            // en-GB has its own colour string; the title has none there and shows the en text.
            Assert.Equal("Colour", localization.Get<string>("Glocalization.Color"));
            Assert.Equal("Choose your language", title.text);
        }

        [Fact]
        public void P6_Localization_RejectsUnknownLocalesAndKeys_AndNotifiesOnlyOnChange()
        {
            Scene();
            Host.RunFrames(2);
            var locales = context.Container.Resolve<LocaleManager>();
            var localization = context.Container.Resolve<LocalizationManager>();
            // An unknown culture throws ArgumentOutOfRangeException; an unknown key throws from
            // Get but gives null from GetObject.
            Assert.Throws<ArgumentOutOfRangeException>(() => locales.SetLocaleUI("de"));
            Assert.Throws<ArgumentException>(() => localization.Get<string>("Glocalization.Missing"));
            Assert.Null(localization.GetObject("Glocalization.Missing", locales.CurrentLocaleUI));

            var handler = new Handler();
            locales.RegisterLocaleHandler(handler);
            // Registering the same handler a second time throws.
            Assert.Throws<ArgumentException>(() => locales.RegisterLocaleHandler(handler));
            locales.SetLocaleUI("en");
            locales.SetLocaleUI("fr");
            // The handler heard exactly these two sets, en then fr.
            Assert.Equal(new[] { "en", "fr" }, handler.LocalesUI);
        }

        class Handler : ILocaleHandler
        {
            public readonly List<string> LocalesUI = new();
            /// <summary>
            /// The UI locale goes into a list of strings, so Glocale converts to string implicitly.
            /// </summary>
            public void OnLocaleSet(Glocale locale, Glocale localeUI) => LocalesUI.Add(localeUI);
        }
    }
}
