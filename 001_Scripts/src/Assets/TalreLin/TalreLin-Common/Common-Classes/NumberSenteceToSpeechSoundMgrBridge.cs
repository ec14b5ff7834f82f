/*
 * Forwards each speech clip to SoundMgr.PlaySoundOnCam and returns the AudioSource that call gives
 * back.
 */
using UnityEngine;
using TalreLin.BigNumbers.Sound;
using VALROVIA.NumberSentenceToSpeech;

public class NumberSenteceToSpeechSoundMgrBridge : INumberSentenceToSpeechAudioPlayerBridge
{
    public AudioSource PlaySound(AudioClip audioClip) => SoundMgr.PlaySoundOnCam(audioClip);
}
