using UnityEngine;

namespace VALROVIA.NumberSentenceToSpeech {
//! AudioPlayerBridge provides the needed dependencies to the NumberSentenceToSpeechPlayer
public interface INumberSentenceToSpeechAudioPlayerBridge {
    /// <summary>
    /// Returns the source playing the clip. The player reads its clip length to time the next word.
    /// </summary>
    AudioSource PlaySound(AudioClip audioClip);
}
}
