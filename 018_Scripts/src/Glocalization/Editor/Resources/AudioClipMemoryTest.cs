/*
 * Plays on one AudioSource a clip taken through a weak reference entry or a direct clip reference,
 * and asks Unity to unload unused assets.
 */
using UnityEngine;
using VALROVIA;

public class AudioClipMemoryTest : MonoBehaviour
{
    public AudioSource audioSource;
    public TestAsset test;
    public int i = 0;
    public int j = 0;

    public void PlayWeak()
    {
        audioSource.clip = test.weaks[i].Resource; 
        audioSource.Play();
    }

    public void PlayStrong()
    {
        audioSource.clip = test.strongs[j]; 
        audioSource.Play(); 
    }

    public void Clean()
    {
        // Clips still referenced by the strongs list or assigned to audioSource stay loaded.
        Resources.UnloadUnusedAssets();
    }
}
