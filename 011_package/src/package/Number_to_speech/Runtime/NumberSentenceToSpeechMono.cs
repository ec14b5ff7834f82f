/*
 * Scene component that owns a NumberSentenceToSpeechPlayer. Player stays null until Initialize is
 * called, and each call builds a new player.
 */
using UnityEngine;

namespace VALROVIA.NumberSentenceToSpeech {
public class NumberSentenceToSpeechMono : MonoBehaviour {
    private NumberSentenceToSpeechPlayer player;

    public NumberSentenceToSpeechPlayer Player => player;

    public void Initialize(INumberSentenceToSpeechAudioPlayerBridge audioPlayerBridge) {
        player = new NumberSentenceToSpeechPlayer(audioPlayerBridge);
    }
}
}
