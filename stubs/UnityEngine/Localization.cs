// Stand-in for Unity's Localization package (part of the Unity engine stand-in). A string table is a JSON object of
// key to text at Resources/Localization/<table>/<locale code>.json; the locales are the codes that some table has.
// The startup locale is the one the startup selectors pick, else the system language's, else the first.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    /// <summary>
    /// Strings are read synchronously from JSON text resources and cached per table and locale
    /// code, whereas Unity loads table assets through Addressables. A LocalizedString joins
    /// SelectedLocaleChanged when its first handler is added, leaves it when the last one is
    /// removed, and re-reads its entry through StringDatabase on each change. Reset empties the
    /// selected locale, that event, the locale list and the cache, so the next read recomputes
    /// them.
    /// </summary>
    [Serializable]
    public struct LocaleIdentifier
    {
        [SerializeField] string m_Code;

        public LocaleIdentifier(string code) => m_Code = code ?? "";

        public LocaleIdentifier(SystemLanguage systemLanguage) : this(CodeOf(systemLanguage)) { }

        public string Code => m_Code ?? "";

        public CultureInfo CultureInfo
        {
            get
            {
                try { return CultureInfo.GetCultureInfo(Code); }
                catch (CultureNotFoundException) { return null; }
            }
        }

        // Unity names a system language by its culture's English name.
        static string CodeOf(SystemLanguage language)
        {
            if (language == SystemLanguage.Unknown) return "";
            // Only a language whose enum name equals a neutral culture's English name gets a code,
            // so ChineseSimplified and ChineseTraditional give the empty code here, whereas Unity
            // maps them to Chinese locales through its own table.
            CultureInfo culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => c.EnglishName == language.ToString());
            return culture?.Name ?? "";
        }

        public static implicit operator LocaleIdentifier(string code) => new(code);
        public static implicit operator LocaleIdentifier(SystemLanguage systemLanguage) => new(systemLanguage);

        public override string ToString() => Code;
    }

    public class Locale : ScriptableObject
    {
        [SerializeField] LocaleIdentifier m_Identifier;

        public LocaleIdentifier Identifier { get => m_Identifier; set => m_Identifier = value; }

        public static Locale CreateLocale(string code)
        {
            var locale = CreateInstance<Locale>();
            locale.m_Identifier = new LocaleIdentifier(code);
            locale.name = code;
            return locale;
        }

        public override string ToString() => Identifier.Code;
    }

    /// <summary>A reference to an entry of a string table; its text follows the selected locale.</summary>
    [Serializable]
    public class LocalizedString
    {
        public delegate void ChangeHandler(string value);

        [SerializeField] string m_TableReference = "";
        [SerializeField] string m_TableEntryReference = "";

        ChangeHandler changed;

        public LocalizedString() { }

        public LocalizedString(string tableReference, string entryReference)
        {
            m_TableReference = tableReference;
            m_TableEntryReference = entryReference;
        }

        public string TableReference { get => m_TableReference; set => m_TableReference = value; }
        public string TableEntryReference { get => m_TableEntryReference; set => m_TableEntryReference = value; }
        public IList<object> Arguments { get; set; }
        public bool IsEmpty => string.IsNullOrEmpty(m_TableReference) && string.IsNullOrEmpty(m_TableEntryReference);

        /// <summary>A handler gets the text at once, and again whenever the locale changes or RefreshString is called (an empty reference has none).</summary>
        public event ChangeHandler StringChanged
        {
            add
            {
                bool first = changed == null;
                changed += value;
                if (first) LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
                if (!IsEmpty) value(GetLocalizedString());
            }
            remove
            {
                changed -= value;
                if (changed == null) LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
            }
        }

        public string GetLocalizedString() => LocalizationSettings.StringDatabase.GetLocalizedString(m_TableReference, m_TableEntryReference, Arguments);

        public bool RefreshString()
        {
            if (changed == null || IsEmpty) return false;
            changed(GetLocalizedString());
            return true;
        }

        void OnLocaleChanged(Locale locale) => RefreshString();
    }

    public interface ILocalesProvider
    {
        List<Locale> Locales { get; }
        Locale GetLocale(LocaleIdentifier id);
    }
}

namespace UnityEngine.Localization.Settings
{
    public interface IStartupLocaleSelector
    {
        Locale GetStartupLocale(ILocalesProvider availableLocales);
    }

    /// <summary>The locales that have a string table under Resources/Localization/.</summary>
    public class LocalesProvider : ILocalesProvider
    {
        List<Locale> locales;

        public List<Locale> Locales => locales ??= LocalizedStringDatabase.TableFolders()
            .SelectMany(folder => Directory.GetFiles(folder))
            .Select(Path.GetFileNameWithoutExtension)
            .Distinct()
            .OrderBy(code => code, StringComparer.Ordinal)
            .Select(Locale.CreateLocale)
            .ToList();

        internal void Reset() => locales = null;

        public Locale GetLocale(LocaleIdentifier id) => Locales.FirstOrDefault(l => string.Equals(l.Identifier.Code, id.Code, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Picks the locale of the system language, as Unity's SystemLocaleSelector does.</summary>
    [Serializable]
    public class SystemLocaleSelector : IStartupLocaleSelector
    {
        public Locale GetStartupLocale(ILocalesProvider availableLocales)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            return availableLocales.GetLocale(culture.Name) ?? availableLocales.GetLocale(culture.TwoLetterISOLanguageName) ??
                   availableLocales.GetLocale(Application.systemLanguage);
        }
    }

    public class LocalizedStringDatabase
    {
        readonly Dictionary<(string, string), StringTable> tables = new();

        public string NoTranslationFoundMessage { get; set; } = "No translation found for '{key}' in {table.TableCollectionName}";

        internal void Reset() => tables.Clear();

        internal static IEnumerable<string> TableFolders()
        {
            string root = Path.Combine(Resources.Root, "Localization");
            return Directory.Exists(root) ? Directory.GetDirectories(root) : Enumerable.Empty<string>();
        }

        /// <summary>The table for the selected locale: an empty one if no file holds it.</summary>
        public StringTable GetTable(string tableReference)
        {
            string code = LocalizationSettings.SelectedLocale?.Identifier.Code ?? "";
            if (tables.TryGetValue((tableReference, code), out StringTable table)) return table;
            var entries = new Dictionary<string, string>();
            if (Resources.Load<TextAsset>($"Localization/{tableReference}/{code}") is TextAsset file)
            {
                entries = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
            }
            table = new StringTable(tableReference, LocalizationSettings.SelectedLocale, entries);
            tables[(tableReference, code)] = table;
            return table;
        }

        /// <summary>
        /// The handle is already finished when it is returned, while in Unity a table that has not
        /// been loaded yet may still be loading at that point.
        /// </summary>
        public AsyncOperationHandle<StringTable> GetTableAsync(string tableReference) =>
            AsyncOperationHandle<StringTable>.FromResult(GetTable(tableReference));

        public string GetLocalizedString(string tableReference, string tableEntryReference, params object[] arguments) =>
            GetLocalizedString(tableReference, tableEntryReference, (IList<object>)arguments);

        public string GetLocalizedString(string tableReference, string tableEntryReference, IList<object> arguments)
        {
            StringTableEntry entry = GetTable(tableReference).GetEntry(tableEntryReference);
            if (entry != null) return entry.GetLocalizedString(arguments?.ToArray());
            return NoTranslationFoundMessage.Replace("{key}", tableEntryReference).Replace("{table.TableCollectionName}", tableReference);
        }
    }

    public static class LocalizationSettings
    {
        static readonly LocalesProvider availableLocales = new();
        static Locale selectedLocale;
        static AsyncOperationHandle<Locale> initialization;

        public static event Action<Locale> SelectedLocaleChanged;

        public static ILocalesProvider AvailableLocales => availableLocales;
        public static LocalizedStringDatabase StringDatabase { get; } = new();

        /// <summary>Asked in order for the startup locale; Unity's settings asset lists them.</summary>
        public static List<IStartupLocaleSelector> StartupLocaleSelectors { get; } = new() { new SystemLocaleSelector() };

        public static AsyncOperationHandle<Locale> InitializationOperation
        {
            get
            {
                // Finished at once with the selected locale, whereas Unity's initialization
                // operation can still be running when it is returned.
                if (!initialization.IsValid()) initialization = AsyncOperationHandle<Locale>.FromResult(SelectedLocale);
                return initialization;
            }
        }

        public static Locale SelectedLocale
        {
            get => selectedLocale ??= StartupLocale();
            set
            {
                if (value == selectedLocale) return;
                selectedLocale = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        internal static void Reset()
        {
            selectedLocale = null;
            initialization = default;
            SelectedLocaleChanged = null;
            availableLocales.Reset();
            StringDatabase.Reset();
        }

        static Locale StartupLocale() =>
            StartupLocaleSelectors.Select(s => s.GetStartupLocale(availableLocales)).FirstOrDefault(l => l != null) ??
            availableLocales.Locales.FirstOrDefault() ?? Locale.CreateLocale("en");
    }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        internal StringTableEntry(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public string Value { get; set; }

        public string GetLocalizedString(params object[] args)
        {
            if (args == null || args.Length == 0) return Value;
            try { return string.Format(Value, args); }
            catch (FormatException) { return Value; }
        }
    }

    public class StringTable
    {
        readonly Dictionary<string, StringTableEntry> entries;

        internal StringTable(string tableCollectionName, Locale locale, Dictionary<string, string> values)
        {
            TableCollectionName = tableCollectionName;
            LocaleIdentifier = locale?.Identifier ?? default;
            entries = values.ToDictionary(v => v.Key, v => new StringTableEntry(v.Key, v.Value));
        }

        public string TableCollectionName { get; }
        public LocaleIdentifier LocaleIdentifier { get; }

        public StringTableEntry GetEntry(string key) => key != null && entries.TryGetValue(key, out StringTableEntry entry) ? entry : null;
    }
}

namespace UnityEngine.Localization.Components
{
    /// <summary>Shows a localized string through its event; the code names the namespace only.</summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        /// <summary>
        /// Only the reference is stored here, and no text is looked up or sent anywhere, whereas
        /// Unity's component raises its OnUpdateString event with the text when enabled and
        /// whenever the string changes.
        /// </summary>
        [SerializeField] LocalizedString m_StringReference = new();

        public LocalizedString StringReference { get => m_StringReference; set => m_StringReference = value; }
    }
}
