/*
 * Minimal bridge that plays each clip on a new AudioSource GameObject parented to the main camera,
 * caching the camera transform on first use, and returns the playing source.
 */
using UnityEngine;

namespace VALROVIA.NumberSentenceToSpeech {
public class StubAudioPlayerBridge : INumberSentenceToSpeechAudioPlayerBridge {
    private Transform mainCamera;

    public AudioSource PlaySound(AudioClip audioClip) {
        if (mainCamera == null) {
            mainCamera = Camera.main.transform;
        }

        var audioSource = new GameObject();
        audioSource.transform.SetParent(mainCamera);
        var ret = audioSource.AddComponent<AudioSource>();
        ret.clip = audioClip;
        ret.Play();

        return ret;
    }
}
}
