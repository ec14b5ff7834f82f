/*
 * Per-sentence playback state: the decomposed words, the index and timing of the word now playing,
 * its AudioSource, and a cancellation source for aborting. It also holds two dictionaries of clips
 * loaded for the words, keyed by NumberInfo.Path.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace VALROVIA.NumberSentenceToSpeech {
public class NumberSentencePlaybackData {
    /// <summary>
    /// Counter behind Id; it is pre-incremented, so the first Id is 1.
    /// </summary>
    public static int TotalSentencesCreated;

    public int Id { get; }
    public AudioSource AudioSource { get; set; }
    public float CurrentWordStartTime { get; set; }
    public float CurrentWordEndTime { get; set; }
    public int CurrentWordToPlay { get; set; }
    public bool IsSentencePlaybackInProgress { get; set; }
    public Dictionary<string, AudioClip> LoadedWebAudio { get; set; }
    public Dictionary<string, AudioClip> LoadedAddressableAudio { get; set; }
    public List<NumberInfo> Words { get; set; }
    public CancellationTokenSource PlaybackCancellationTokenSource { get; }

    public NumberSentencePlaybackData(List<NumberInfo> decomposedNumberInfoList) {
        Id = ++TotalSentencesCreated;
        Words = decomposedNumberInfoList;
        CurrentWordEndTime = 0f;
        CurrentWordToPlay = 0;
        // Starts as in progress, and with CurrentWordEndTime at 0 the first completeness check
        // passes at once.
        IsSentencePlaybackInProgress = true;
        LoadedWebAudio = new Dictionary<string, AudioClip>();
        LoadedAddressableAudio = new Dictionary<string, AudioClip>();
        PlaybackCancellationTokenSource = new CancellationTokenSource();
    }

    /// <summary>
    /// Reports completion 0.05 s early so the next word can start slightly before the current one
    /// ends: an end time of 3.00 reads as done from 2.95. realtimeSinceStartup is unaffected by
    /// Time.timeScale.
    /// </summary>
    public bool IsCurrentWordPlaybackComplete() {
        const float Offset = .05f;
        return Time.realtimeSinceStartup >= CurrentWordEndTime - Offset;
    }

    /// <summary>
    /// Web-loaded clips take precedence over addressable ones with the same path. A missing clip
    /// logs an error and returns null.
    /// </summary>
    public AudioClip GetAudioClipForNumber(NumberInfo numberInfo) {
        if (LoadedWebAudio.ContainsKey(numberInfo.Path)) {
            return LoadedWebAudio[numberInfo.Path];
        } else if (LoadedAddressableAudio.ContainsKey(numberInfo.Path)) {
            return LoadedAddressableAudio[numberInfo.Path];
        }
        Debug.LogError("not preloaded loaded:" + numberInfo.Path);
        return null;
    }
}
}
