/*
 * Looks up localized strings in one named string table. Initialize must be awaited before
 * LocalizeText, because the table stays null until the localization system has loaded and the
 * table has been fetched.
 */
using System.Collections;
using Cysharp.Threading.Tasks;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace TellaRel.Localization
{
    public class LocalizationProvider : ILocalizationProvider
    {
        private readonly string tableReference;

        private StringTable localizationTable;

        public LocalizationProvider(string tableReference)
        {
            this.tableReference = tableReference;
        }

        public string LocalizeText(string key, params object[] args)
        {
            // Returns null when the key has no entry; the args are used to format the string.
            return localizationTable.GetEntry(key)?.GetLocalizedString(args);
        }

        public async UniTask Initialize()
        {
            // Waits for the localization system to finish setting up before it asks for the table.
            await ((IEnumerator)LocalizationSettings.InitializationOperation).ToUniTask();
            localizationTable = await LocalizationSettings.StringDatabase.GetTableAsync(tableReference).Task;
        }
    }
}
