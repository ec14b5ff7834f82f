/*
 * Holds the user's language, sub-language and music volume. It reads them from the injected data
 * storage as strings and writes all three back together. On Zenject initialization it loads first
 * and then hands itself to TextManager and SoundMgr, so both see the loaded values. Language
 * changes made through the public setter are saved at once and raise onLanguageChanged; volume
 * changes are saved only when the caller asks.
 */
using System;
using System.Globalization;
using TalreLin.BigNumbers.Localization;
using TalreLin.BigNumbers.Sound;
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.BigNumbers.App
{
    public class AppPrefManager : IInitializable
    {
        public TextManager.Language CurrentLanguage { get; private set; }
        public TextManager.SubLanguage CurrentSubLanguage { get; private set; }

        public event Action onLanguageChanged;

        public const string CurrentLanguageKey = "CurrentLanguage";
        public const string CurrentSubLanguageKey = "CurrentSubLanguage";
        public const string MusicVolumeKey = "MusicVolume";
        /// <summary>
        /// Used when storage has no volume entry; the field below starts at the same value before
        /// Load runs.
        /// </summary>
        public static readonly float MusicDefaultVolume = .4f;

        public float musicVolume = .4f;

        private readonly IFullDataStorage dataStorage;
        private readonly TextManager textManager;

        public AppPrefManager(IFullDataStorage dataStorage, TextManager textManager)
        {
            this.dataStorage = dataStorage;
            this.textManager = textManager;
        }

        public void Initialize()
        {
            Load();
            textManager.Initialize(this);
            SoundMgr.Initialize(this);
        }

        /// <summary>
        /// Returns early when both values are unchanged, so neither Save nor onLanguageChanged
        /// fires.
        /// </summary>
        public void SetCurrentLanguage(TextManager.Language which, TextManager.SubLanguage subLanguage = TextManager.SubLanguage.None)
        {
            if (which == CurrentLanguage && subLanguage == CurrentSubLanguage)
                return;

            CurrentLanguage = which;
            CurrentSubLanguage = subLanguage;
            Save();

            onLanguageChanged?.Invoke();
        }

        public void SetMusicVolume(float vol, bool doSave)
        {
            musicVolume = vol;
            if (doSave)
                Save();
        }

        /// <summary>
        /// Language is resolved before sub-language. A fallback through the public setter resets
        /// the sub-language to None and saves, and the stored sub-language is then loaded over it.
        /// </summary>
        public void Load()
        {
            var langString = dataStorage.GetString(CurrentLanguageKey, TextManager.Language.None.ToString());
            SetCurrentLanguage(langString);

            var subLangString = dataStorage.GetString(CurrentSubLanguageKey, TextManager.SubLanguage.None.ToString());
            SetCurrentSubLanguage(subLangString);

            var sound = dataStorage.GetString(MusicVolumeKey, MusicDefaultVolume.ToString(CultureInfo.InvariantCulture));
            // The volume is stored with the invariant culture, so "0.4" parses the same on any
            // device locale; a non-numeric stored string makes float.Parse throw.
            musicVolume = float.Parse(sound, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes all three keys every time, so saving a language also persists the current
        /// musicVolume.
        /// </summary>
        void Save()
        {
            dataStorage.SetString(CurrentLanguageKey, CurrentLanguage.ToString());
            dataStorage.SetString(CurrentSubLanguageKey, CurrentSubLanguage.ToString());
            dataStorage.SetString(MusicVolumeKey, musicVolume.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Matches the stored string exactly against each enum name; an unknown value falls back to
        /// None.
        /// </summary>
        private void SetCurrentSubLanguage(string language)
        {
            var found = false;
            foreach (TextManager.SubLanguage eLang in Enum.GetValues(typeof(TextManager.SubLanguage)))
            {
                if (language == eLang.ToString())
                {
                    CurrentSubLanguage = eLang;
                    found = true;
                }
            }

            if (!found)
                CurrentSubLanguage = TextManager.SubLanguage.None;
        }

        /// <summary>
        /// A stored None means no choice has been made yet, so the device's system language name is
        /// tried instead. For example, SystemLanguage.French becomes "French" and is used only if a
        /// Language with that name exists and TextManager.IsPresent reports it.
        /// </summary>
        private void SetCurrentLanguage(string language)
        {
            if (language == TextManager.Language.None.ToString())
                language = Application.systemLanguage.ToString();

            var found = false;

            foreach (TextManager.Language eLang in Enum.GetValues(typeof(TextManager.Language)))
            {
                if (language == eLang.ToString())
                    if (textManager.IsPresent(eLang))
                    {
                        CurrentLanguage = eLang;
                        found = true;
                    }
            }

            // Falling back goes through the public setter, which saves and raises
            // onLanguageChanged unless English with no sub-language is already current.
            if (!found)
                SetCurrentLanguage(TextManager.Language.English, TextManager.SubLanguage.None);
        }
    }
}
