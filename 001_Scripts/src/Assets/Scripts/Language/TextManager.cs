/*
 * Loads a string table for each supported language from Unity text resources, then looks up and
 * formats strings by key in whichever language the app preferences name as current. Static tables
 * map between Language/SubLanguage pairs and .NET cultures in both directions, and choose a
 * culture from Unity's reported system language. The constructor runs Initialize, and the flag
 * turns any later call into a no-op. Initialize(AppPrefManager) must then supply the preferences
 * before Get or the split-line check are used, because both read its current language. After
 * loading, the tables are compared and keys missing from one side are logged.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using TalreLin.BigNumbers.App;
using Zenject;

namespace TalreLin.BigNumbers.Localization
{
    public class TextManager : IInitializable
    {
        /// <summary>
        /// Gates the missing-key errors written by CompareDictionaries; it is set to true here.
        /// </summary>
        private readonly bool debugText = true;

        /// <summary>
        /// Key-to-text table per language, filled once by LoadDictionary. m_DictExtension keeps the
        /// culture name used in the resource path, and m_DictIsLatin keeps the flag passed with it.
        /// </summary>
        private readonly Dictionary<Language, Dictionary<string, string>> m_Dictionaries = new Dictionary<Language, Dictionary<string, string>>();
        private readonly Dictionary<Language, string> m_DictExtension = new Dictionary<Language, string>();
        private readonly Dictionary<Language, bool> m_DictIsLatin = new Dictionary<Language, bool>();
        /// <summary>
        /// Holds an entry for every Language value, including None, so IsPresent can answer false
        /// for languages that were never loaded.
        /// </summary>
        private readonly Dictionary<Language, bool> m_DictIsLoaded = new Dictionary<Language, bool>();
        private AppPrefManager appPrefManager;

        /// <summary>
        /// Initialize loads exactly the languages listed here. Each culture Name becomes the
        /// resource suffix, so French reads Text/Trad_fr-FR.
        /// </summary>
        private static readonly Dictionary<Language, CultureInfo> languageToCultureInfo = new Dictionary<Language, CultureInfo>
        {
            {Language.French, new CultureInfo("fr-FR", false)},
            {Language.Norwegian, new CultureInfo("nb-NO", false)},
            {Language.English, new CultureInfo("en-US", false)},
            {Language.Spanish, new CultureInfo("es-ES", false)},
            {Language.Danish, new CultureInfo("da-DK", false)},
            {Language.Swedish, new CultureInfo("sv-SE", false)},
            {Language.Finnish, new CultureInfo("fi-FI", false)},
            {Language.ChineseSimplified, new CultureInfo("zh-CN", false)},
            {Language.Portuguese, new CultureInfo("pt-BR", false)},
            {Language.Italian, new CultureInfo("it-IT", false)},
            {Language.German, new CultureInfo("de-DE", false)},
            {Language.Turkish, new CultureInfo("tr-TR", false)},
            {Language.Polish, new CultureInfo("pl-PL", false)},
            {Language.Japanese, new CultureInfo("ja-JP", false)},
            {Language.Dutch, new CultureInfo("nl-NL", false)}
        };
        
        /// <summary>
        /// Lookup is by exact culture name only: "fr" and "fr-FR" give French, while "fr-CA" is
        /// absent and falls to the English default. nn-NO maps to Riksmal, which
        /// GetCultureInfoFromLanguagePair turns back into nn-NO.
        /// </summary>
        private static readonly Dictionary<string, Tuple<Language, SubLanguage>> cultureToLanguageMap = new Dictionary<string, Tuple<Language, SubLanguage>>
        {
            {"fr-FR", new Tuple<Language, SubLanguage>(Language.French, SubLanguage.None)},
            {"fr", new Tuple<Language, SubLanguage>(Language.French, SubLanguage.None)},
            {"nb-NO", new Tuple<Language, SubLanguage>(Language.Norwegian, SubLanguage.None)},
            {"nn-NO", new Tuple<Language, SubLanguage>(Language.Norwegian, SubLanguage.Riksmal)},
            {"fi-FI", new Tuple<Language, SubLanguage>(Language.Finnish, SubLanguage.None)},
            {"en-US", new Tuple<Language, SubLanguage>(Language.English, SubLanguage.None)},
        };

        /// <summary>
        /// Loading happens here, so the tables are filled as soon as an instance exists.
        /// </summary>
        private TextManager()
        {
            Initialize();
        }

        public static Tuple<Language, SubLanguage> GetLanguageFromCultureInfo(CultureInfo cultureInfo)
        {
            Tuple<Language, SubLanguage> languageInfo;
            if (!cultureToLanguageMap.TryGetValue(cultureInfo.Name, out languageInfo))
            {
                //English is default
                return new Tuple<Language, SubLanguage>(Language.English, SubLanguage.None);
            }
            return languageInfo;
        }

        public static CultureInfo GetCultureInfoFromLanguagePair(Language _lang, SubLanguage _subL)
        {
            // Sub-language pairs with their own culture are checked before the table, so (French,
            // Switzerland) gives fr-CH while (French, None) gives fr-FR.
            if (_lang == Language.French && _subL == SubLanguage.Belgium)
            {
                return new CultureInfo("fr-BE", false);
            }
            if (_lang == Language.French && _subL == SubLanguage.Switzerland)
            {
                return new CultureInfo("fr-CH", false);
            }
            if (_lang == Language.Norwegian && _subL == SubLanguage.Riksmal)
            {
                return new CultureInfo("nn-NO", false);
            }
            if (languageToCultureInfo.ContainsKey(_lang))
            {
                return languageToCultureInfo[_lang];
            }
            // Reached for Language.None or any language missing from the table; this is the
            // neutral English culture, not en-US.
            return new CultureInfo("en", false);
        }

        public static CultureInfo GetCurrentCultureFromSystemLanguage()
        {
            SystemLanguage sysLang = Application.systemLanguage;
            foreach (Language lang in Enum.GetValues(typeof(Language))) {
                // Matches by enum name text. SystemLanguage.French gives "French", which equals
                // Language.French and yields fr-FR. A system language with no same-named Language
                // falls through to en-US.
                if (sysLang.ToString() == lang.ToString())
                {
                    if (languageToCultureInfo.ContainsKey(lang))
                    {
                        return languageToCultureInfo[lang];
                    }
                }
            }
            return languageToCultureInfo[Language.English];
        }
        /// <summary>
        /// Supplies the preferences that Get and IsLanguageWithRequiresForceSplitLine read; it must
        /// be called before them, or appPrefManager is null.
        /// </summary>
        public void Initialize(AppPrefManager appPrefManager)
        {
            this.appPrefManager = appPrefManager;
        }

        public static Language[] LanguagesWithForceSplitLines = new Language[] { Language.Japanese, Language.ChineseSimplified };

        /// <summary>
        /// Static, so each unknown key is logged only once across all instances.
        /// </summary>
        private static readonly List<string> m_LUnknownKey = new List<string>();
        
        bool initialized = false;

        public void Initialize()
        {
            // The guard matters because LoadDictionary uses Add, which would throw on a second
            // load of the same language.
            if (!initialized)
            {
                initialized = true;

                foreach (Language _Lng in Enum.GetValues(typeof(Language)))
                {
                    // All flags start false before loading, so languages skipped below still have
                    // an entry.
                    m_DictIsLoaded.Add(_Lng, false);
                }

                foreach (Language _Lng in Enum.GetValues(typeof(Language)))
                {
                    if (languageToCultureInfo.ContainsKey(_Lng))
                    {
                        LoadDictionary(_Lng, languageToCultureInfo[_Lng].Name);
                    }
                    else if (_Lng != Language.None)
                    {
                        Debug.LogException(new Exception("Can't load dictionary for:" + _Lng.ToString()));
                    }
                }

                CheckDictionaries();
            }
        }

        void CheckDictionaries()
        {
            Dictionary<string, string>[] L_Dico = new List<Dictionary<string, string>>(m_Dictionaries.Values).ToArray();

            // Each table is compared with the first one enumerated, in both directions, so a key
            // missing from either side is reported. Other pairs are not compared directly.
            for (int i_D = 1; i_D < L_Dico.Length; i_D++)
            {
                CompareDictionaries(L_Dico[0], L_Dico[i_D]);
                CompareDictionaries(L_Dico[i_D], L_Dico[0]);
            }
        }

        void CompareDictionaries(Dictionary<string, string> _Dico1, Dictionary<string, string> _Dico2)
        {
            foreach (string _Key in _Dico1.Keys)
            {
                if (!(_Dico2.ContainsKey(_Key)))
                {
                    string L_DicoName = "Unknown Dico";
                    // The name reported belongs to the dictionary lacking the key, read from its
                    // own LanguageName entry when present.
                    if (_Dico2.ContainsKey("LanguageName"))
                    {
                        L_DicoName = _Dico2["LanguageName"];
                    }
                    if (debugText)
                    {
                        Debug.LogError("Dictionary " + L_DicoName + " missing key " + _Key);
                    }
                }
            }
        }

        public Dictionary<string, string> GetDictionary(Language _Language)
        {
            // Throws KeyNotFoundException for a language with no table, such as None.
            return m_Dictionaries[_Language];
        }

        public string GetExtension(Language _Language)
        {
            return m_DictExtension[_Language];
        }

        string GetParametrisedWord(string _Key)
        {
            Dictionary<string, string> m_Dic = GetDictionary(appPrefManager.CurrentLanguage);

            // Missing keys fall back to the key text itself, so the screen shows the key instead
            // of failing.
            if (m_Dic.ContainsKey(_Key))
            {
                return m_Dic[_Key];
            }
            else
            {
                if (!m_LUnknownKey.Contains(_Key))
                {
                    Debug.Log("Localization : Key unknown : " + _Key);
                    m_LUnknownKey.Add(_Key);
                }

                return _Key;
            }
        }


        public string Get(string _Key, params System.Object[] _Args)
        {
            // The found text is a composite format string: an entry "Score: {0}" with Get("Score",
            // 12) returns "Score: 12". String.Format throws FormatException if the text references
            // more arguments than are given.
            return string.Format(GetParametrisedWord(_Key),_Args);
        }

        private void LoadDictionary(Language _Language, string _extensionName, bool _IsLatin = true)
        {
            // Parse returns an empty table when the resource is missing. The language is still
            // stored and marked loaded, so CheckDictionaries reports keys from the compared table
            // as missing from it.
            m_Dictionaries.Add(_Language, Parse("Text/Trad_" + _extensionName));
            m_DictExtension.Add(_Language, _extensionName);
            m_DictIsLatin.Add(_Language, _IsLatin);
            m_DictIsLoaded[_Language] = true;
        }

        static Dictionary<string, string> Parse(string resourceName)
        {
            // Resources.Load returns null when no asset exists at the path.
            TextAsset resource = (TextAsset)Resources.Load(resourceName);
            if (resource == null || resource.text == null)
            {
                Debug.LogError("No text found for resource: " + resourceName);
                return new Dictionary<string, string>();
            }
            return TranslationParser.parse(resource.text);
        }

        public bool IsLanguageWithRequiresForceSplitLine()
        {
            // Array.IndexOf returns -1 when the current language is not listed in
            // LanguagesWithForceSplitLines.
            return Array.IndexOf(LanguagesWithForceSplitLines, appPrefManager.CurrentLanguage) != -1;
        }

        public bool IsPresent(Language _Language)
        {
            // True only for languages that went through LoadDictionary; None gives false.
            return m_DictIsLoaded.ContainsKey(_Language) && m_DictIsLoaded[_Language];
        }

        /// <summary>
        /// None is the last value and has no culture, so it is never loaded.
        /// </summary>
        public enum Language
        {
            English = 0,
            French,
            Norwegian,
            Swedish,
            Spanish,
            Italian,
            Portuguese,
            Danish,
            German,
            ChineseSimplified,
            Finnish,
            Dutch,
            Turkish,
            Polish,
            Japanese,
            None,
        }
        /// <summary>
        /// GetCultureInfoFromLanguagePair pairs Switzerland and Belgium with French and Riksmal
        /// with Norwegian; other pairings give the base culture.
        /// </summary>
        public enum SubLanguage
        {
            None = 0,
			Switzerland = 1,
			Belgium = 2,
            Riksmal = 3
        }
    }
}
