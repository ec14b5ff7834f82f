/*
 * Loads an AudioClip asynchronously by resource path and then sets up a given sound object as
 * looping music. PlayMusique_Async stores the target, path and volume in fields, and the coroutine
 * it starts reads them once loading completes. The coroutine runs on this component, so it stops
 * if this object is disabled or destroyed.
 */
using UnityEngine;
using System.Collections;

namespace TalreLin.BigNumbers.Sound
{
    public class SoundObject : MonoBehaviour
    {
        string m_MusicName;
        float m_MusicVolume;
        GameObject m_Sound;
        
        //Async sound loading
        public void PlayMusique_Async(GameObject _Sound, string _MusicName, float _Volume)
        {
            m_Sound        = _Sound;
            m_MusicName    = _MusicName;
            m_MusicVolume  = _Volume;

            StartCoroutine(PlayMusique_Coroutine());
        }

        public IEnumerator PlayMusique_Coroutine()
        {
            ResourceRequest TheResourceRequest = Resources.LoadAsync<AudioClip>(m_MusicName);

            Debug.Log("Loading Start " + Time.time.ToString());
            // Suspends the coroutine until the asynchronous load completes.
            yield return TheResourceRequest;
            Debug.Log("Loading Done " + Time.time.ToString());

            AudioClip TheClip = (AudioClip) TheResourceRequest.asset;

            m_Sound.GetComponent<AudioSource>().clip = TheClip;
            m_Sound.GetComponent<Utilities.TimedAutodestroy>().m_Duration = TheClip.length * 1.2f;
            // The autodestroy timer still gets 1.2 times the clip length, but it is disabled, so
            // the looping object stays until something else destroys it.
            m_Sound.GetComponent<Utilities.TimedAutodestroy>().enabled = false;
            m_Sound.name = "Sound : " + TheClip.name;
            m_Sound.GetComponent<AudioSource>().Play();
            // Volume and looping are applied after Play is called, within the same frame.
            m_Sound.GetComponent<AudioSource>().volume = m_MusicVolume;
            m_Sound.GetComponent<AudioSource>().loop = true;
        }
    }
}
