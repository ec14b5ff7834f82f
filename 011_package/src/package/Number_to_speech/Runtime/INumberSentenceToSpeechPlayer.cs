/*
 * Public contract for number speech. Callers initialize a language, then play integers or word
 * lists, either directly or through preloaded playback data. They query, extend or abort sentences
 * by the integer Id that the play methods return.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Cysharp.Threading.Tasks;

namespace VALROVIA.NumberSentenceToSpeech {
/// <summary>
/// Ending styles. The decomposer gives TIME words special handling, uses LIAISON for every
/// non-final word of other sentences, and uses MATH for an inserted AND.
/// </summary>
public enum Option {
    BASE,
    WIN,
    LIAISON,
    MATH,
    TIME
}

/// <summary>
/// Abstracts the Number sentence to speech API
/// </summary>
public interface INumberSentenceToSpeechPlayer {
    int PlayNumber(int numberToPlay, Option option, Action<int> startPlayCallback);
    int PlayNumberSentence(List<string> numberSentence, Option endingStyle, Action<int> startPlayCallback);
    int PlayNumberSentence(NumberSentencePlaybackData sentencePlaybackData, Action<int> startPlayCallback = null);
    UniTask<NumberSentencePlaybackData>
        CreateSentence(List<string> numberSentence, Option endingStyle = Option.BASE);
    UniTask<string> InitializeLanguage(CultureInfo culture);
    bool IsPlayingSentence(int sentenceID);
    int CountRemainingWordsToPlayInSentence(int sentenceID);
    void ReplaceEndWithNewSequence(int sentenceID, int howManyWordsToCut, List<string> newSequence);
    void AbortSentencePlayback(int sentenceID);
    void AbortAllSentencesPlayback();
}
}
