/*
 * Contract for the source of number speech audio. It prepares a language and answers whether a
 * clip exists for a NumberInfo in a language config. It lists resource paths and loads and unloads
 * clips, either for a whole sentence or one at a time, in matching pairs.
 */
using System.Collections.Generic;
using System.Globalization;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace VALROVIA.NumberSentenceToSpeech {
public interface INumberSentenceAudioClipProvider {
    UniTask<string> InitializeLanguage(CultureInfo culture);
    bool HasAudioClipForNumber(NumberInfo numberInfo, NumberSentenceToSpeechConfig.SupportedLanguage currentLanguageConfig);
    List<string> GetNoomsReactionsResoucePaths(int whichNum);
    List<string> GetTutorialVoiceoverResourcePaths();
    UniTask<NumberSentencePlaybackData> LoadAudioClipsForSentence(NumberSentencePlaybackData playbackData);
    void UnloadSentenceAudioClips(NumberSentencePlaybackData sentencePlaybackData);
    UniTask<AudioClip> LoadAudioClip(string path);
    void UnloadAudioClip(AudioClip loadedAudioClip);
}
}
