/*
 * Drives sentence playback on top of the decomposer and the audio clip provider, which it creates
 * itself after loading NumberSentenceToSpeechConfig from Resources. A sentence is decomposed and
 * its clips loaded, then it plays word by word. The first word starts immediately, and a
 * per-sentence UniTask polls each frame, calling UpdateSentencePlayback to start the next word
 * once the current one is done. The playing list and the callback dictionary, both keyed by
 * sentence Id, are shared by all methods. The public playback and query methods return early until
 * language initialization has completed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace VALROVIA.NumberSentenceToSpeech {
/// <summary>
/// Bridge AudioPlayer to AudioPlayerType for easier usage
/// </summary>
public class NumberSentenceToSpeechPlayer : INumberSentenceToSpeechPlayer {
    /// <summary>
    /// Optional per-sentence callbacks, keyed by sentence Id. PlayNextWord calls the entry with the
    /// index of the word about to start. Entries are removed when a sentence finishes or is
    /// aborted.
    /// </summary>
    private readonly Dictionary<int, Action<int>> startPlayCallbacks = new Dictionary<int, Action<int>>();

    private INumberSentenceToSpeechAudioPlayerBridge audioPlayerBridge;
    /// <summary>
    /// Sentences registered by PlayNumberSentenceTask. A sentence counts as playing exactly while
    /// it is in this list, which IsPlayingSentence and the wait loops rely on.
    /// </summary>
    private readonly List<NumberSentencePlaybackData> sentencesCurrentlyPlaying = new List<NumberSentencePlaybackData>();

    private NumberSentenceDecomposer decomposer;
    private NumberSentenceAudioClipProvider audioClipProvider;

    public NumberSentenceDecomposer Decomposer => decomposer;
    public NumberSentenceAudioClipProvider AudioClipProvider => audioClipProvider;

    /// <summary>
    /// Throws when the bridge is null or when no config asset named NumberSentenceToSpeechConfig
    /// can be loaded from a Resources folder. The decomposer receives the same provider instance
    /// that this player unloads clips through, so both work with the same loaded language.
    /// </summary>
    public NumberSentenceToSpeechPlayer(INumberSentenceToSpeechAudioPlayerBridge audioPlayerBridge) {
        if (audioPlayerBridge == null) {
            throw new Exception("AudioPlayerBridge is null");
        }

        this.audioPlayerBridge = audioPlayerBridge;

        var config = Resources.Load<NumberSentenceToSpeechConfig>("NumberSentenceToSpeechConfig");
        if (config == null) {
            throw new Exception("Missing NumberSentenceToSpeechConfig. Create one on the Resources folder");
        }

        audioClipProvider = new NumberSentenceAudioClipProvider();
        decomposer = new NumberSentenceDecomposer(config, audioClipProvider);
    }

    public async UniTask<string> InitializeLanguage(CultureInfo culture) {
        return await decomposer.InitializeLanguage(culture);
    }

    private bool CheckInitialized() {
        if (!decomposer.IsInitialized) {
            Debug.Log("not initialized or initialization in progress (downloading remote language pack)");
        }

        return decomposer.IsInitialized;
    }

    /// <summary>
    /// Returns null when not initialized. The decomposed words are wrapped in a new playback data
    /// object, which takes the next Id, and its clips are loaded before it is returned. It is not
    /// registered as playing until it is passed to PlayNumberSentence.
    /// </summary>
    public async UniTask<NumberSentencePlaybackData> CreateSentence(List<string> numberSentence,
        Option endingStyle = Option.BASE) {
        if (!CheckInitialized()) {
            return null;
        }

        var sentencePlaybackData = new NumberSentencePlaybackData(
            decomposer.DecomposeSentenceIntoNumberInfos(numberSentence, endingStyle));

        return await audioClipProvider.LoadAudioClipsForSentence(sentencePlaybackData);
    }

    public int PlayNumberSentence(List<string> numberSentence, Option endingStyle = Option.BASE,
        Action<int> startPlayCallback = null) {
        if (!CheckInitialized()) {
            return -1;
        }

        PlayNumberSentenceTask(numberSentence, endingStyle, startPlayCallback).Forget();
        // The async chain runs synchronously up to its first awaited load, so the playback data
        // has already been constructed here and the counter equals the new sentence's Id.
        return NumberSentencePlaybackData.TotalSentencesCreated;
    }

    public int PlayNumberSentence(NumberSentencePlaybackData sentencePlaybackData,
        Action<int> startPlayCallback = null) {
        if (!CheckInitialized()) {
            return -1;
        }

        PlayNumberSentenceTask(sentencePlaybackData, startPlayCallback).Forget();
        return sentencePlaybackData.Id;
    }

    /// <summary>
    /// Plays one integer as a one-word sentence, so it gets the option directly instead of LIAISON.
    /// Returns the Id the same way PlayNumberSentence does.
    /// </summary>
    public int PlayNumber(int numberToPlay, Option option = Option.BASE, Action<int> startPlayCallback = null) {
        if (!CheckInitialized()) {
            return -1;
        }

        var nbrList = new List<string>();
        nbrList.Add(numberToPlay.ToString());
        PlayNumberSentence(nbrList, option, startPlayCallback);

        return NumberSentencePlaybackData.TotalSentencesCreated;
    }

    /// <summary>
    /// Used by the list overload: creates and loads the sentence, then hands it to the playback
    /// overload below.
    /// </summary>
    private async UniTask<int> PlayNumberSentenceTask(List<string> numberSentence,
        Option endingStyle = Option.BASE, Action<int> startPlayCallback = null) {
        var sentencePlaybackData = await CreateSentence(numberSentence, endingStyle);
        return await PlayNumberSentenceTask(sentencePlaybackData, startPlayCallback);
    }

    /// <summary>
    /// Registers the callback, starts word 0 at once, then adds the sentence to the playing list.
    /// The wait completes when UpdateSentencePlayback removes the sentence, or ends by cancellation
    /// when the sentence is aborted through its token.
    /// </summary>
    private async UniTask<int> PlayNumberSentenceTask(NumberSentencePlaybackData sentencePlaybackData,
        Action<int> startPlayCallback = null) {
        startPlayCallbacks[sentencePlaybackData.Id] = startPlayCallback;
        PlayNextWord(sentencePlaybackData);

        sentencesCurrentlyPlaying.Add(sentencePlaybackData);
        // Each waiting sentence runs this predicate once per player-loop frame, so with several
        // sentences waiting, UpdateSentencePlayback runs several times per frame.
        await UniTask.WaitUntil(() => {
            UpdateSentencePlayback();
            return !IsPlayingSentence(sentencePlaybackData.Id);
        }, cancellationToken: sentencePlaybackData.PlaybackCancellationTokenSource.Token);

        return sentencePlaybackData.Id;
    }

    /// <summary>
    /// Advances every in-progress sentence whose current word has ended: the index moves on and the
    /// next word starts, or the sentence is marked finished after its last word. Example: with 3
    /// words and index 2 done, the index becomes 3, which equals Count, so playback ends.
    /// </summary>
    private void UpdateSentencePlayback() {
        foreach (var sentenceData in sentencesCurrentlyPlaying) {
            if (!sentenceData.IsSentencePlaybackInProgress || !sentenceData.IsCurrentWordPlaybackComplete()) {
                continue;
            }
            sentenceData.CurrentWordToPlay++;

            if (sentenceData.CurrentWordToPlay < sentenceData.Words.Count) {
                PlayNextWord(sentenceData);
            } else {
                sentenceData.IsSentencePlaybackInProgress = false;
            }
        }

        // Removes at most one finished sentence per call, releasing its clips and callback. That
        // sentence's wait predicate then finds it gone, and its task completes.
        for (int i = sentencesCurrentlyPlaying.Count - 1; i >= 0; i--) {
            if (sentencesCurrentlyPlaying[i].IsSentencePlaybackInProgress) continue;

            audioClipProvider.UnloadSentenceAudioClips(sentencesCurrentlyPlaying[i]);
            startPlayCallbacks.Remove(sentencesCurrentlyPlaying[i].Id);
            sentencesCurrentlyPlaying.Remove(sentencesCurrentlyPlaying[i]);

            break;
        }
    }

    public bool IsPlayingSentence(int sentenceID) {
        if (!CheckInitialized()) {
            return false;
        }

        return sentencesCurrentlyPlaying.Any(sentenceData => sentenceData.Id == sentenceID);
    }

    /// <summary>
    /// Counts the words after the current one. Example: 5 words with index 1 playing gives 5 - 1 -
    /// 1 = 3. Unknown Ids return 0, as does a sentence on its last word.
    /// </summary>
    public int CountRemainingWordsToPlayInSentence(int sentenceID) {
        if (!CheckInitialized()) {
            return 0;
        }

        foreach (var sentenceData in sentencesCurrentlyPlaying) {
            if (sentenceData.Id == sentenceID) {
                return sentenceData.Words.Count - 1 - sentenceData.CurrentWordToPlay;
            }
        }

        return 0;
    }

    /// <summary>
    /// Drops the last howManyWordsToCut words only when that count is between 1 and Words.Count,
    /// then appends the decomposed new sequence with LIAISON as its ending option. Example: cutting
    /// 2 of 6 words keeps indexes 0 to 3, and the new parts follow. UpdateSentencePlayback reads
    /// Words.Count on each step, so the appended words play in turn.
    /// </summary>
    public void ReplaceEndWithNewSequence(int sentenceID, int howManyWordsToCut, List<string> newSequence) {
        if (!CheckInitialized()) {
            return;
        }

        foreach (var sentenceData in sentencesCurrentlyPlaying) {
            if (sentenceData.Id == sentenceID) {
                int cutStartIndex = sentenceData.Words.Count - howManyWordsToCut;
                if (cutStartIndex >= 0 && cutStartIndex < sentenceData.Words.Count) {
                    sentenceData.Words.RemoveRange(cutStartIndex, howManyWordsToCut);
                }

                List<NumberInfo> decomposedNumberList =
                    decomposer.DecomposeSentenceIntoNumberInfos(newSequence, Option.LIAISON);
                sentenceData.Words.AddRange(decomposedNumberList);

                break;
            }
        }
    }

    public void AbortSentencePlayback(int sentenceID) {
        if (!CheckInitialized()) {
            return;
        }

        // Cancels, stops and unloads the first sentence with this Id and takes it out of the
        // playing list; unknown Ids are ignored.
        for (int i = 0; i < sentencesCurrentlyPlaying.Count; i++) {
            if (sentencesCurrentlyPlaying[i].Id == sentenceID) {
                AbortSentencePlayback(sentencesCurrentlyPlaying[i]);
                sentencesCurrentlyPlaying.RemoveAt(i);

                break;
            }
        }
    }

    public void AbortAllSentencesPlayback() {
        if (!CheckInitialized()) {
            return;
        }

        // Every sentence is aborted first and the list is cleared once afterwards, so indexes stay
        // stable during the loop.
        for (int i = 0; i < sentencesCurrentlyPlaying.Count; i++) {
            AbortSentencePlayback(sentencesCurrentlyPlaying[i]);
        }

        sentencesCurrentlyPlaying.Clear();
    }

    /// <summary>
    /// Cancelling the token stops that sentence's WaitUntil. Removing the callback means no further
    /// words are reported. The current clip is stopped if one was playing (WAIT words leave
    /// AudioSource null), and the sentence's clips are released.
    /// </summary>
    private void AbortSentencePlayback(NumberSentencePlaybackData sentence) {
        sentence.PlaybackCancellationTokenSource.Cancel();
        startPlayCallbacks.Remove(sentence.Id);
        if (sentence.AudioSource != null) {
            sentence.AudioSource.Stop();
        }

        audioClipProvider.UnloadSentenceAudioClips(sentence);
    }

    /// <summary>
    /// Starts the word at CurrentWordToPlay and sets its start and end times from
    /// realtimeSinceStartup. The callback runs before the sound starts, even if the sound then
    /// fails.
    /// </summary>
    private bool PlayNextWord(NumberSentencePlaybackData sentencePlaybackData) {
        if (audioPlayerBridge == null) {
            Debug.LogException(new Exception("AudioPlayerBridge is null, can't play"));
            return false;
        }

        if (startPlayCallbacks.TryGetValue(sentencePlaybackData.Id, out var sentenceStartPlayCallback) &&
            sentenceStartPlayCallback != null) {
            sentenceStartPlayCallback(sentencePlaybackData.CurrentWordToPlay);
        }

        var numberInfo = sentencePlaybackData.Words[sentencePlaybackData.CurrentWordToPlay];
        // A WAIT word plays nothing and lasts its WaitLength seconds.
        if (numberInfo.Name == "WAIT") {
            sentencePlaybackData.AudioSource = null;
            sentencePlaybackData.CurrentWordStartTime = Time.realtimeSinceStartup;
            sentencePlaybackData.CurrentWordEndTime = sentencePlaybackData.CurrentWordStartTime + numberInfo.WaitLength;

            return true;
        }

        var clip = sentencePlaybackData.GetAudioClipForNumber(numberInfo);
        var playedAudioSource = clip != null ? audioPlayerBridge.PlaySound(clip) : null;

        // On failure the end time keeps its earlier value, which has already passed, so the next
        // update moves on to the following word.
        if (playedAudioSource == null || playedAudioSource.clip == null) {
            Debug.LogException(new Exception("PlayNextWord : Can't play sound => " + numberInfo.Path));
            return false;
        }

        sentencePlaybackData.AudioSource = playedAudioSource;
        sentencePlaybackData.CurrentWordStartTime = Time.realtimeSinceStartup;
        sentencePlaybackData.CurrentWordEndTime =
            sentencePlaybackData.CurrentWordStartTime + playedAudioSource.clip.length;

        return true;
    }
}
}
