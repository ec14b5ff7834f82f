/*
 * Turns a list of sentence words into the ordered NumberInfo entries that have audio clips in the
 * current language. InitializeLanguage must run first: it picks the SupportedLanguage entry from
 * the config and initializes the shared audio clip provider, and IsInitialized stays false until
 * it finishes. DecomposeSentenceIntoNumberInfos gives each word an option. DecomposeWord then
 * either keeps the word whole when the provider has a clip for it, or splits an integer into
 * place-value parts, with separate orderings for Chinese, Portuguese and Swedish. Every part is
 * checked with HasAudioClipForNumber and dropped when no clip exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace VALROVIA.NumberSentenceToSpeech {
public class NumberSentenceDecomposer : INumberSentenceDecomposer {
    /// <summary>
    /// Language code in use. SelectConfigForLanguage overwrites it, so after the English fallback
    /// it holds "en".
    /// </summary>
    private string twoLetterISOLanguageName;

    private NumberSentenceAudioClipProvider audioClipProvider;
    private NumberSentenceToSpeechConfig config;

    private NumberSentenceToSpeechConfig.SupportedLanguage currentLanguageConfig;
    /// <summary>
    /// Set to in progress while the provider initializes, so IsInitialized is false and player
    /// calls are refused during the await.
    /// </summary>
    private InitializationStatus initializationStatus = InitializationStatus.NotInitialized;

    public bool IsInitialized => initializationStatus == InitializationStatus.Initialized;

    public NumberSentenceDecomposer(
        NumberSentenceToSpeechConfig config, NumberSentenceAudioClipProvider audioClipProvider) {
        this.config = config;
        this.audioClipProvider = audioClipProvider;
    }

    /// <summary>
    /// The config lookup runs first and throws LanguageSupportException for an unconfigured
    /// language before the status changes. Only InitializeLanguageException from the provider is
    /// caught: it is logged and the English config is selected instead, which throws in turn if
    /// English is not configured. Any other exception leaves the status at in progress. Returns the
    /// code actually selected.
    /// </summary>
    public async UniTask<string> InitializeLanguage(CultureInfo culture) {
        currentLanguageConfig = SelectConfigForLanguage(culture.TwoLetterISOLanguageName);

        initializationStatus = InitializationStatus.InitializationInProgress;
        try {
            await audioClipProvider.InitializeLanguage(culture);
        }
        catch (InitializeLanguageException e) {
            Debug.LogException(new Exception(e.Message));
            //fallback to English if something goes wrong with another language
            currentLanguageConfig = SelectConfigForLanguage("en");
        }

        // Also reached after the fallback, so decomposition then uses the English config.
        initializationStatus = InitializationStatus.Initialized;
        return twoLetterISOLanguageName;
    }

    private NumberSentenceToSpeechConfig.SupportedLanguage SelectConfigForLanguage(
        string selectedTwoLetterISOLanguageName) {
        twoLetterISOLanguageName = selectedTwoLetterISOLanguageName;
        // FirstOrDefault means the first entry with a matching code wins when codes repeat.
        var selectedLanguageConfig =
            config.SupportedLanguages.FirstOrDefault(x => x.LanguageCode == twoLetterISOLanguageName);
        if (selectedLanguageConfig == null) {
            throw new LanguageSupportException(
                "no support for language:" + twoLetterISOLanguageName +
                ". Check NumberSentenceToSpeechConfig for supported languages");
        }

        return selectedLanguageConfig;
    }

    /// <summary>
    /// In TIME style every word keeps TIME. Otherwise every word except the last gets LIAISON and
    /// the last gets endingStyle. Example: {"3","PLUS","4"} with WIN decomposes "3" and "PLUS" with
    /// LIAISON and "4" with WIN, and the parts are concatenated in order. An empty sentence reads
    /// index -1 in that branch and throws ArgumentOutOfRangeException, while TIME returns an empty
    /// list.
    /// </summary>
    public List<NumberInfo> DecomposeSentenceIntoNumberInfos(List<string> numberSentence,
        Option endingStyle = Option.BASE) {
        var decomposedNumberInfoList = new List<NumberInfo>();

        if (endingStyle == Option.TIME) {
            // hack to say "Quatre heure quarante" in french, rather than "Quatre heures et quarante"
            for (int i = 0, count = numberSentence.Count; i < count; i++) {
                decomposedNumberInfoList.AddRange(DecomposeWord(new NumberInfo(numberSentence[i], endingStyle)));
            }
        }
        else {
            int lastWordindex = numberSentence.Count - 1;
            for (int i = 0; i < lastWordindex; i++) {
                decomposedNumberInfoList.AddRange(DecomposeWord(new NumberInfo(numberSentence[i], Option.LIAISON)));
           }
            decomposedNumberInfoList.AddRange(DecomposeWord(new NumberInfo(numberSentence[lastWordindex], endingStyle)));
        }

        return decomposedNumberInfoList;
    }

    /// <summary>
    /// Returns the clip parts for one word in speaking order; the list may be empty.
    /// </summary>
    private List<NumberInfo> DecomposeWord(NumberInfo numberInfo) {
        // Chinese has its own decomposition rules.
        if (twoLetterISOLanguageName == "zh") {
            return DecomposeWord_zhcn(numberInfo);
        }

        var decomposedNumberInfoList = new List<NumberInfo>();

        // Mutates the Name of the passed NumberInfo, so TIME words are looked up by their
        // uppercase, diacritic-free form.
        if (numberInfo.Option == Option.TIME) {
            numberInfo.Name = ToUpperWithoutDiacritics(numberInfo.Name);
        }

        // don't decompose words like "PLUS_ANY_CORRECT" / "ZERO" / "YES" / ...
        if (audioClipProvider.HasAudioClipForNumber(numberInfo, currentLanguageConfig)) {
            decomposedNumberInfoList.Add(numberInfo);
            return decomposedNumberInfoList;
        }

        // Words that are neither recorded nor integers are logged and replaced by PLUS when it has
        // a clip; otherwise they are dropped.
        if (!int.TryParse(numberInfo.Name, out _)) {
            Debug.LogException(new Exception($"Unknown sound ({numberInfo.Name}) in current language ({twoLetterISOLanguageName})"));
            var plusNumberInfo = new NumberInfo("PLUS", numberInfo.Option);
            if (audioClipProvider.HasAudioClipForNumber(plusNumberInfo, currentLanguageConfig)) {
                decomposedNumberInfoList.Add(plusNumberInfo);
            }

            return decomposedNumberInfoList;
        }

        // decomposing number like this 16025 => 10000 6000 20 5
        int number = int.Parse(numberInfo.Name);

        // Place values as multiples. For 16025: d0 = 5, d10 = 20, d100 = 0, d1000 = 6000, d10000 =
        // 10000, d100000 = 0. Digits from the millions up are not extracted.
        int d0 = number % 10;
        int d10 = (number / 10) % 10 * 10;
        int d100 = (number / 100) % 10 * 100;
        int d1000 = (number / 1000) % 10 * 1000;
        int d10000 = (number / 10000) % 10 * 10000;
        int d100000 = (number / 100000) % 10 * 100000;

        // From 10000 up, thousands are spoken as a count followed by the thousand word. Trace for
        // 16025: count "16" with LIAISON, then "1000 MILLIER" with LIAISON, then "25" from the
        // tens step below.
        if (number >= 10000) {
            int mixedD1000D10000 = (d10000 + d1000) / 1000;

            // adding hundreds of thousands (if defined)
            if (d100000 != 0) {
                // The hundred-thousands digit is looked up as a hundreds value. Example: 250000
                // gives "200" with LIAISON, then "50" and "1000 MILLIER" both with BASE, because
                // 250000 % 1000 is 0.
                var d100000NumberInfo = new NumberInfo($"{d100000 / 1000}", mixedD1000D10000 != 0 ? Option.LIAISON : Option.BASE);
                if (audioClipProvider.HasAudioClipForNumber(d100000NumberInfo, currentLanguageConfig)) {
                    decomposedNumberInfoList.Add(d100000NumberInfo);
                }
            }

            if (mixedD1000D10000 != 0) {
                // BASE when nothing follows below a thousand, as in 16000; LIAISON otherwise.
                var mixedD1000D10000NumberInfo = new NumberInfo($"{mixedD1000D10000}", number % 1000 == 0 ? Option.BASE : Option.LIAISON);
                if (audioClipProvider.HasAudioClipForNumber(mixedD1000D10000NumberInfo, currentLanguageConfig)) {
                    decomposedNumberInfoList.Add(mixedD1000D10000NumberInfo);
                }
            }

            // adding thousands in all cases
            var thousandNumberInfo = new NumberInfo("1000 MILLIER", number % 1000 == 0 ? Option.BASE : Option.LIAISON);
            if (audioClipProvider.HasAudioClipForNumber(thousandNumberInfo, currentLanguageConfig)) {
                decomposedNumberInfoList.Add(thousandNumberInfo);
            }

            // Portuguese thousands then hundreds need to be reduced to thousands then and then hundreds
            if (twoLetterISOLanguageName == "pt" && number % 1000 != 0 && (d100 < 100 || (d10 <= 0 && d0 <= 0))) {
                var andNumberInfo = new NumberInfo("AND", Option.MATH);
                if (audioClipProvider.HasAudioClipForNumber(andNumberInfo, currentLanguageConfig)) {
                    decomposedNumberInfoList.Add(andNumberInfo);
                }
            }
        }
        else if (d1000 != 0) {
            // Portuguese thousands then hundreds need to be reduced to thousands then and then hundreds
            if (twoLetterISOLanguageName == "pt") {
                // The same remainder test gives the Portuguese thousands LIAISON, as for 2005 and
                // 2300. Otherwise it gets BASE, including 2345 and 2000.
                bool isAlone = number % 1000 != 0 && (d100 < 100 || (d10 <= 0 && d0 <= 0));
                var d1000NumberInfo = new NumberInfo($"{d1000}", isAlone ? Option.LIAISON : Option.BASE);
                if (audioClipProvider.HasAudioClipForNumber(d1000NumberInfo, currentLanguageConfig)) {
                    decomposedNumberInfoList.Add(d1000NumberInfo);
                }
            }
            else {
                var d1000NumberInfo = new NumberInfo($"{d1000}", number % 1000 == 0 ? Option.BASE : Option.LIAISON);
                if (audioClipProvider.HasAudioClipForNumber(d1000NumberInfo, currentLanguageConfig)) {
                    decomposedNumberInfoList.Add(d1000NumberInfo);
                }
            }
        }

        // adding hundreds in all cases
        if (d100 != 0) {
            NumberInfo d100NumberInfo;
            // Swedish uses a separate clip for 100 to 199 only; 200 and up use the plain hundreds
            // value.
            if (twoLetterISOLanguageName == "sv" && d100 == 100 && number < 200) {
                d100NumberInfo = new NumberInfo("100 CENTAINE", number % 100 == 0 ? Option.BASE : Option.LIAISON);
            } else {
                d100NumberInfo = new NumberInfo($"{d100}", number % 100 == 0 ? Option.BASE : Option.LIAISON);
            }

            if (audioClipProvider.HasAudioClipForNumber(d100NumberInfo, currentLanguageConfig)) {
                decomposedNumberInfoList.Add(d100NumberInfo);
            }
        }

        // adding tens (and units if they're under 20)
        if (d10 + d0 != 0) {
            var d10d0NumberInfo = new NumberInfo($"{d10 + d0}", numberInfo.Option);
            if (audioClipProvider.HasAudioClipForNumber(d10d0NumberInfo, currentLanguageConfig)) {
                decomposedNumberInfoList.Add(d10d0NumberInfo);
            }
        }

        return decomposedNumberInfoList;
    }

    /// <summary>
    /// Chinese variant: it groups by ten-thousand instead of thousand and inserts "0" for skipped
    /// positions. Trace for 16025: "10000", "6000", "0", "25".
    /// </summary>
    private List<NumberInfo> DecomposeWord_zhcn(NumberInfo numberInfo) {
        var decomposedNumberInfoList = new List<NumberInfo>();

        if (numberInfo.Option == Option.TIME) {
            numberInfo.Name = ToUpperWithoutDiacritics(numberInfo.Name);
        }

        // don't decompose words like "PLUS_ANY_CORRECT" / "ZERO" / "YES" / ...
        if (audioClipProvider.HasAudioClipForNumber(numberInfo, currentLanguageConfig)) {
            decomposedNumberInfoList.Add(numberInfo);
            return decomposedNumberInfoList;
        }

        if (!int.TryParse(numberInfo.Name, out _)) {
            Debug.LogException(new Exception($"Unknown sound ({numberInfo.Name}) in current language ({twoLetterISOLanguageName})"));
            var plusNumberInfo = new NumberInfo("PLUS", numberInfo.Option);
            if (audioClipProvider.HasAudioClipForNumber(plusNumberInfo, currentLanguageConfig)) {
                decomposedNumberInfoList.Add(plusNumberInfo);
            }

            return decomposedNumberInfoList;
        }

        // decomposing number like this 16025 => 10000 6000 20 5
        int number = int.Parse(numberInfo.Name);

        int d0 = number % 10;
        int d10 = (number / 10) % 10 * 10;
        int d100 = (number / 100) % 10 * 100;
        int d1000 = (number / 1000) % 10 * 1000;
        int d10000 = (number / 10000) % 10 * 10000;
        int d100000 = (number / 100000) % 10 * 100000;

        if (number >= 10000) {
            // Below 100000 the ten-thousands value is a single clip, such as "30000". From 100000
            // up, the count of ten-thousands is spoken followed by "10000 MILLIER", so 250000
            // gives "25" and then "10000 MILLIER" with BASE.
            if (d100000 == 0) {
                var d10000NumberInfo = new NumberInfo($"{d10000}", number % 10000 == 0 ? Option.BASE : Option.LIAISON);
                if (audioClipProvider.HasAudioClipForNumber(d10000NumberInfo, currentLanguageConfig)) {
                    decomposedNumberInfoList.Add(d10000NumberInfo);
                }
            }
            else {
                int d100000NumberInfo = (d100000 + d10000) / 10000;
                if (d100000NumberInfo != 0) {
                    var d100000NumberInfoEntry = new NumberInfo($"{d100000NumberInfo}", Option.LIAISON);
                    if (audioClipProvider.HasAudioClipForNumber(d100000NumberInfoEntry,
                            currentLanguageConfig)) {
                        decomposedNumberInfoList.Add(d100000NumberInfoEntry);
                    }

                    var mixedD1000D10000NumberInfo =
                        new NumberInfo("10000 MILLIER", number % 10000 == 0 ? Option.BASE : Option.LIAISON);
                    if (audioClipProvider.HasAudioClipForNumber(mixedD1000D10000NumberInfo,
                            currentLanguageConfig)) {
                        decomposedNumberInfoList.Add(mixedD1000D10000NumberInfo);
                    }
                }
            }
        }

        // The thousands digit is spoken as its own value in every range, such as "6000" for 16025.
        if (d1000 != 0) {
            var d1000NumberInfo = new NumberInfo($"{d1000}", number % 1000 == 0 ? Option.BASE : Option.LIAISON);
            if (audioClipProvider.HasAudioClipForNumber(d1000NumberInfo, currentLanguageConfig)) {
                decomposedNumberInfoList.Add(d1000NumberInfo);
            }
        }
        else if (d1000 == 0 && number >= 10000 && number % 1000 != 0) {
            var zeroNumberInfo = new NumberInfo("0", Option.LIAISON);
            if (audioClipProvider.HasAudioClipForNumber(zeroNumberInfo, currentLanguageConfig)) {
                decomposedNumberInfoList.Add(zeroNumberInfo);
            }
        }

        if (d100 != 0) {
            var d100NumberInfo = new NumberInfo($"{d100}", number % 100 == 0 ? Option.BASE : Option.LIAISON);
            if (audioClipProvider.HasAudioClipForNumber(d100NumberInfo, currentLanguageConfig)) {
                decomposedNumberInfoList.Add(d100NumberInfo);
            }
        }
        else if (d100 == 0 && number >= 1000 && d1000 != 0 && number % 100 != 0) {
            var zeroNumberInfo = new NumberInfo("0", Option.LIAISON);
            if (audioClipProvider.HasAudioClipForNumber(zeroNumberInfo, currentLanguageConfig)) {
                decomposedNumberInfoList.Add(zeroNumberInfo);
            }
        }

        if (d10 + d0 != 0) {
            var d10d0NumberInfo = new NumberInfo($"{d10 + d0}", numberInfo.Option);
            if (audioClipProvider.HasAudioClipForNumber(d10d0NumberInfo, currentLanguageConfig)) {
                decomposedNumberInfoList.Add(d10d0NumberInfo);
            }
        }

        return decomposedNumberInfoList;
    }

    /// <summary>
    /// Decomposes to FormD so accents become separate NonSpacingMark characters, then drops them.
    /// It uppercases invariantly and turns OtherPunctuation such as an apostrophe or period into
    /// '_', then recomposes to FormC. Example: "l'été" becomes "L_ETE".
    /// </summary>
    private string ToUpperWithoutDiacritics(string text) {
        string normalizedText = text.Normalize(NormalizationForm.FormD);
        var stringBuilder = new StringBuilder();

        for (int i = 0, len = normalizedText.Length; i < len; i++) {
            char c = normalizedText[i];
            UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(c);
            if (uc == UnicodeCategory.OtherPunctuation) {
                stringBuilder.Append('_');
            }
            else if (uc != UnicodeCategory.NonSpacingMark) {
                stringBuilder.Append(char.ToUpperInvariant(c));
            }
        }

        return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
    }

    private enum InitializationStatus {
        NotInitialized,
        InitializationInProgress,
        Initialized
    }

    private string DumpOperation(List<string> numberSentence) {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append("{");
        for (int i = 0, count = numberSentence.Count; i < count; i++) {
            stringBuilder.Append("\"");
            stringBuilder.Append(numberSentence[i]);
            stringBuilder.Append("\"");
            if (i < count - 1) {
                stringBuilder.Append(",");
            }
        }

        stringBuilder.Append("}");
        return stringBuilder.ToString();
    }

    private string DumpNumberInfoListAsPaths(List<NumberInfo> numberInfoList) {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append("{");
        for (int i = 0, count = numberInfoList.Count; i < count; i++) {
            stringBuilder.Append("\"");
            stringBuilder.Append(numberInfoList[i].Path);
            stringBuilder.Append("\"");
            if (i < count - 1) {
                stringBuilder.Append(",");
            }
        }

        stringBuilder.Append("}");
        return stringBuilder.ToString();
    }

    private string DumpNumberInfoListAsNameAndOption(List<NumberInfo> numberInfoList) {
        var stringBuilder = new StringBuilder();
        foreach (var numberInfo in numberInfoList) {
            stringBuilder.Append(numberInfo.Name);
            stringBuilder.Append("(");
            stringBuilder.Append(numberInfo.Option);
            stringBuilder.Append(") | ");
        }

        return stringBuilder.ToString();
    }

    private string DumpNumberInfoListAsCode(List<NumberInfo> numberInfoList) {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append("new List<NumberInfo>()");
        stringBuilder.Append("{");
        for (int i = 0, count = numberInfoList.Count; i < count; i++) {
            stringBuilder.Append("\nnew NumberInfo(\"");
            stringBuilder.Append(numberInfoList[i].Name);
            stringBuilder.Append("\", NbrSoundMgr.Option.");
            stringBuilder.Append(numberInfoList[i].Option);
            stringBuilder.Append(")");
            if (i < count - 1) {
                stringBuilder.Append(",");
            }
        }

        stringBuilder.Append("}");
        return stringBuilder.ToString();
    }
}
}
