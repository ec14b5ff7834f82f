/*
 * Editable asset listing the languages the number speech supports and where each language's audio
 * comes from. The player loads it from Resources under the name NumberSentenceToSpeechConfig, and
 * the decomposer matches a culture's two-letter code against LanguageCode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberSentenceToSpeech {
[CreateAssetMenu(fileName = "NumberSentenceToSpeechConfig", menuName = "Ralvania/NumberSentenceToSpeechConfig", order = 2)]
public class NumberSentenceToSpeechConfig : ScriptableObject {
    [System.Serializable]
    public enum LanguageAssetsSource {
        Resources,
        AddressablePlusWeb
    }

    [System.Serializable]
    public class SupportedLanguage {
        [SerializeField] private string languageCode;
        [SerializeField] private LanguageAssetsSource assetsSource;

        public string LanguageCode => languageCode;
        public LanguageAssetsSource AssetsSource => assetsSource;
    }

    public List<SupportedLanguage> SupportedLanguages => supportedLanguages;
    [SerializeField] private List<SupportedLanguage> supportedLanguages = new List<SupportedLanguage>();
}
}
