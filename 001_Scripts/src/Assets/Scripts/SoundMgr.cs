using System;
using UnityEngine;

namespace TalreLin.BigNumbers.Sound
{
    public static class SoundMgr
    {
        static GameObject m_PrefabSound = null;
        static AudioSource m_MusicAudio = null;
        static float m_MusicSpecificVolume = 0;
        /// <summary>
        /// Reads through the pref manager, so Initialize must run before any music call. Otherwise
        /// this property throws.
        /// </summary>
        static float m_MusicVolume => appPrefManager.musicVolume;
        private static App.AppPrefManager appPrefManager;

        public static void Initialize(App.AppPrefManager appPrefManager) {
            SoundMgr.appPrefManager = appPrefManager;
        }

        // get the sound prefab that will be instantiate at Vector3 zero 
        static GameObject GetSoundBase()
        {
            // Loaded once from Resources and cached for every later sound.
            if (m_PrefabSound == null)
            {
                m_PrefabSound = Resources.Load<GameObject>("SoundObject");
            }
            return m_PrefabSound;
        }

        //Instantiate a gameobject with the requested clip and associated component
        static GameObject CreateSound(AudioClip _sound, float _volume = 0.4f, bool _loop = false, float _time = 0)
        {
            GameObject SoundGo = UnityEngine.Object.Instantiate(GetSoundBase());
            SoundGo.GetComponent<AudioSource>().clip = _sound;
            // The object destroys itself after 1.2 times the clip length, e.g. a 2.5 s clip lives
            // 3 s.
            SoundGo.GetComponent<Utilities.TimedAutodestroy>().m_Duration = _sound.length * 1.2f;

            if (_loop)
            {
                // Looping sounds keep their object alive; the caller must destroy it, as StopMusic
                // does for music.
                SoundGo.GetComponent<Utilities.TimedAutodestroy>().enabled = false;
            }

            SoundGo.name = "Sound : " + _sound.name;
            if (_time > 0)
            {
                // A seek past the clip end is logged, and playback then starts from the beginning.
                if (_sound.length < _time || _time < 0)
                {
                    Debug.LogWarning("Invalid time seek position");
                }
                else
                {
                    SoundGo.GetComponent<AudioSource>().time = _time;
                }

                SoundGo.GetComponent<AudioSource>().Play();
            }
            else
            {
                SoundGo.GetComponent<AudioSource>().Play();
            }

            SoundGo.GetComponent<AudioSource>().volume = _volume;
            SoundGo.GetComponent<AudioSource>().loop = _loop;

            return SoundGo;
        }


        //Return the results of the play sound but the Sound object is instantiated at _position
        public static AudioSource PlaySound(string _sound, Vector3 _position, float _volume = 0.4f, bool _loop = false, float _time = 0)
        {
            // _sound is a path under a Resources folder. A missing clip is logged and null is
            // returned, so callers must check.
            AudioClip m_AudioClip = Resources.Load<AudioClip>(_sound);
            if (m_AudioClip != null) // if sound clip exists
            {
                GameObject SoundGo = CreateSound(m_AudioClip, _volume, _loop, _time);
                SoundGo.transform.position = _position;
                return SoundGo.GetComponent<AudioSource>();
            }
            else
            {
                Debug.Log(_sound + " : does not exist");
                return null;
            }
        }
        /// <summary>
        /// Plays the sound from a string asset path
        /// _Parent is the gameObject the sound will be a child of
        /// </summary>
        /// <param name="_sound">Sound asset path.</param>
        /// <param name="_Parent">Parent game object.</param>
        public static AudioSource PlaySound(string _sound, GameObject _Parent, float _volume = 0.4f, bool _loop = false, float _time = 0)
        {
            AudioClip m_AudioClip = Resources.Load<AudioClip>(_sound);
            if (m_AudioClip != null) // if sound clip exists
            {
                GameObject SoundGo = CreateSound(m_AudioClip, _volume, _loop, _time);
                // Parented to _Parent, the sound follows it and is destroyed along with it.
                SoundGo.transform.parent = _Parent.transform;
                SoundGo.transform.localPosition = Vector3.zero;
                return SoundGo.GetComponent<AudioSource>();
            }
            else
            {
                Debug.Log(_sound + " : does not exist");
                return null;
            }
        }

        //Return the results of the play sound but the Sound object is instantiated at _position
        public static AudioSource PlaySound(AudioClip _sound, Vector3 _position, float _volume = 0.4f, bool _loop = false, float _time = 0)
        {
            GameObject SoundGo = CreateSound(_sound, _volume, _loop, _time);
            SoundGo.transform.position = _position;
            return SoundGo.GetComponent<AudioSource>();
        }

        //Return the results of the play sound but the Sound object is instantiated as child of _parent at position 0
        public static AudioSource PlaySound(AudioClip _sound, GameObject _Parent, float _volume = 0.4f, bool _loop = false, float _time = 0)
        {
            GameObject SoundGo = CreateSound(_sound, _volume, _loop, _time);
            SoundGo.transform.parent = _Parent.transform;
            SoundGo.transform.localPosition = Vector3.zero;
            return SoundGo.GetComponent<AudioSource>();
        }

        //Return the results of the play sound but the Sound object is parent to the main camera to emulate a 2D sound
        public static AudioSource PlaySoundOnCam(AudioClip _sound, float _volume = 0.4f, bool _loop = false, float _time = 0)
        {
            // Throws if no camera is tagged MainCamera. As a child of the camera, the source keeps
            // a fixed distance to it.
            GameObject pParent = Camera.main.gameObject;
            return PlaySound(_sound, pParent, _volume, _loop, _time);
        }

        //Return the results of the play sound but the Sound object is parent to the main camera to emulate a 2D sound
        public static AudioSource PlaySoundOnCam(string _sound, float _volume = 0.4f, bool _loop = false, float _time = 0)
        {
            AudioClip m_AudioClip = Resources.Load<AudioClip>(_sound);
            if (m_AudioClip != null) // if sound clip exists
            {
                GameObject pParent = Camera.main.gameObject;
                return PlaySound(m_AudioClip, pParent, _volume, _loop, _time);
            }
            else
            {
                Debug.Log(_sound + " : does not exist");
                return null;
            }
        }

        //Play a song with a specific volume, looping by default
        public static AudioSource PlayMusic(string _sound, float _volume, bool _loop = true, float _time = 0)
        {
            // Only one music source is tracked; starting new music destroys the previous one.
            if (m_MusicAudio)
            {
                StopMusic();
            }
            // The final volume is the specific volume times the global music volume, e.g. 0.5 *
            // 0.8 = 0.4. The specific part is kept so that a change to the global volume can be
            // reapplied.
            m_MusicSpecificVolume = _volume;
            // Stays null when the clip is missing.
            m_MusicAudio = PlaySoundOnCam(_sound, m_MusicSpecificVolume * m_MusicVolume, _loop, _time);

            return m_MusicAudio;
        }

        //Destroy the unique music playing
        public static void StopMusic()
        {
            if (m_MusicAudio)
            {
                UnityEngine.Object.Destroy(m_MusicAudio.gameObject);
            }

            // Cleared even when the object is already gone, so later checks see no music.
            m_MusicAudio = null;
        }

        public static void ChangeSpecificMusicVolume(float _Specifvolume)
        {
            m_MusicSpecificVolume = _Specifvolume;

            MusicVolumeHasChanged();
        }

        // Used to apply the music volume being changed, also use to update the specific volume of a musique by the general music volume
        public static void MusicVolumeHasChanged()
        {
            // With no music playing, nothing changes, and the next PlayMusic overwrites the stored
            // specific volume.
            if (m_MusicAudio)
            {
                m_MusicAudio.volume = m_MusicSpecificVolume * m_MusicVolume;
            }
        }
    }
}
