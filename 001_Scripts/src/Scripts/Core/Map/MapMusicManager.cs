/*
 * Plays background music, an atmosphere sound and random one-shot effects for whichever stage or
 * the map is current, and fades between them when the player moves. OnEnterStage pushes the stage
 * into a three-slot history and picks a transition by comparing the current, previous and
 * before-previous entries. It then creates, ducks, fades or destroys AudioSources kept in
 * per-stage dictionaries. Every frame, Update saves the playback time of the current and previous
 * music under the clip path, so a recreated source for the same track resumes where it stopped; it
 * also restarts the current track after it ends. The public shutDownMusic flag is polled each
 * frame to fade the current music out or back in.
 */
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Sound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.BigNumbers.Core.Map
{
    public class MapMusicManager : MonoBehaviour
    {
        [Inject]
        private AppPrefManager appPrefManager;

        /// <summary>
        /// Saved playback position per clip path, not per stage, so stages that share a track
        /// (Apple and Market both use the same path) share one position. Start seeds it with 0 for
        /// each music path so CreateMusic can index it.
        /// </summary>
        Dictionary<string, float> musicTimeMap = new Dictionary<string, float>();
        /// <summary>
        /// Start offset handed to CreateAtmosphere for each stage; Start sets every entry to 0.
        /// </summary>
        Dictionary<ScTreasure.StageChoice, float> atmosphereTimeMap = new Dictionary<ScTreasure.StageChoice, float>();

        [SerializeField]
        float musicFadeInTime = 0.5f;

        [SerializeField]
        float musicFadeOutTime = 0.5f;

        /// <summary>
        /// Centre of the random pause before music fades in; with the defaults 6 and 3,
        /// ObtainMusicDelay returns 3 to 9 seconds.
        /// </summary>
        [SerializeField]
        float musicDelayTime = 6;

        [SerializeField]
        float musicDelayTimeVariance = 3;

        /// <summary>
        /// Centre of the pause between random effects; with the defaults 20 and 5, each gap is 15
        /// to 25 seconds.
        /// </summary>
        [SerializeField]
        float randomFxInterval = 20f;

        [SerializeField]
        float randomFxIntervalVariance = 5f;

        /// <summary>
        /// Stage to music clip path. Map has no entry, so CreateMusic returns null for it and the
        /// map plays only atmosphere and effects.
        /// </summary>
        Dictionary<ScTreasure.StageChoice, string> ambienceMusicMap;
        Dictionary<ScTreasure.StageChoice, string> ambienceAtmosphereMap;
        /// <summary>
        /// Stage to its pool of one-shot effects; stages without an entry, such as the Market ones,
        /// get no random effects.
        /// </summary>
        Dictionary<ScTreasure.StageChoice, List<string>> ambienceRandomFxMap;
        /// <summary>
        /// Set from outside; UpdateShutDownMusic compares it with shutDownMusicOld each frame and
        /// fades only when it changes.
        /// </summary>
        public bool shutDownMusic;
        bool shutDownMusicOld;
        /// <summary>
        /// Volume of shutDownMusicAudioSource before it was muted, restored when the flag is
        /// cleared.
        /// </summary>
        float shutDownMusicVolume;
        AudioSource shutDownMusicAudioSource;

        /// <summary>
        /// Newest first: [0] is current, [1] previous, [2] before previous. Starting all Map makes
        /// the first OnEnterStage(Map) take the initial branch.
        /// </summary>
        List<ScTreasure.StageChoice> ambienceHistory = new List<ScTreasure.StageChoice>()
        {
            ScTreasure.StageChoice.Map,
            ScTreasure.StageChoice.Map,
            ScTreasure.StageChoice.Map
        };

        /// <summary>
        /// Live sources per stage. An entry can hold null or a destroyed source, which Unity's bool
        /// conversion treats as false, so callers test with if (source) rather than relying on
        /// ContainsKey.
        /// </summary>
        Dictionary<ScTreasure.StageChoice, AudioSource> musicAudioMap = new Dictionary<ScTreasure.StageChoice, AudioSource>();
        Dictionary<ScTreasure.StageChoice, AudioSource> atmosphereAudioMap = new Dictionary<ScTreasure.StageChoice, AudioSource>();

        public void Start()
        {
            // Two stages can point to the same file; musicTimeMap is keyed by path, so such stages
            // resume one shared position.
            ambienceAtmosphereMap = new Dictionary<ScTreasure.StageChoice, string>
            {
                { ScTreasure.StageChoice.Map, "Sound/atmo_map" },
                { ScTreasure.StageChoice.Apple, "Sound/atmo_forest" },
                { ScTreasure.StageChoice.Gold, "Sound/atmo_mine" },
                { ScTreasure.StageChoice.Stone, "Sound/atmo_desert" },
                { ScTreasure.StageChoice.Fish, "Sound/atmo_water" },
                { ScTreasure.StageChoice.Diamond, "Sound/atmo_mine" },
                { ScTreasure.StageChoice.Market, "Sound/atmo_forest" },
                { ScTreasure.StageChoice.Market2, "Sound/atmo_water" },
                { ScTreasure.StageChoice.Market3, "Sound/atmo_forest" },
                { ScTreasure.StageChoice.Market4, "Sound/atmo_mine" },
                { ScTreasure.StageChoice.Market5, "Sound/atmo_forest" }
            };

            ambienceMusicMap = new Dictionary<ScTreasure.StageChoice, string>
            {
                { ScTreasure.StageChoice.Apple, "Musique/DB5 - POMME 13" },
                { ScTreasure.StageChoice.Gold, "Musique/DB5 - MINE DOR 10" },
                { ScTreasure.StageChoice.Stone, "Musique/DB5 - PIERRE 04" },
                { ScTreasure.StageChoice.Fish, "Musique/DB5 - PECHE 12" },
                { ScTreasure.StageChoice.Diamond, "Musique/DB5 - MYSTIQUE 11" },
                { ScTreasure.StageChoice.Market, "Musique/DB5 - POMME 13" },
                { ScTreasure.StageChoice.Market2, "Musique/DB5 - PECHE 12" },
                { ScTreasure.StageChoice.Market3, "Musique/DB5 - MARCHE 07" },
                { ScTreasure.StageChoice.Market4, "Musique/DB5 - MINE DOR 10" },
                { ScTreasure.StageChoice.Market5, "Musique/DB5 - MARCHE 07" }
            };

            ambienceRandomFxMap = new Dictionary<ScTreasure.StageChoice, List<string>>
            { 
               { 
                ScTreasure.StageChoice.Map, new List<string>
                    {
                        "FX/RND00_map",
                        "FX/RND01_map"
                    }
                },
                { ScTreasure.StageChoice.Apple, new List<string>
                    {
                        "FX/RND00_forest",
                        "FX/RND02_forest",
                        "FX/RND04_forest2",
                    }
                },
                { ScTreasure.StageChoice.Gold, new List<string>
                    {
                        "FX/RND00_mine",
                        "FX/RND01_mine",
                        "FX/RND02_mine",
                        "FX/RND05_mine",
                        "FX/RND06_mine",
                        "FX/RND07_mine",
                    }
                },
                { ScTreasure.StageChoice.Fish, new List<string>
                    {
                        "FX/RND00_water",
                        "FX/RND01_water",
                    }
                },
                { ScTreasure.StageChoice.Stone, new List<string>
                    {
                        "FX/RND01_desert",
                    }
                },
                { ScTreasure.StageChoice.Diamond, new List<string>
                    {
                        "FX/RND01_tresor",
                        "FX/RND03_tresor",
                        "FX/RND00_mine",
                        "FX/RND01_mine",
                        "FX/RND02_mine",
                    }
                },
            };

            // Shared music paths are simply written twice here, leaving one key per path.
            foreach (ScTreasure.StageChoice atmosphere in System.Enum.GetValues(typeof(ScTreasure.StageChoice)))
            {
                if (ambienceMusicMap.ContainsKey(atmosphere))
                {
                    musicTimeMap[ambienceMusicMap[atmosphere]] = 0;
                }
                atmosphereTimeMap[atmosphere] = 0;
            }
        }

        public void Update()
        {
            // Playhead bookkeeping runs first, so if the current track was replaced at end of clip
            // this frame, the shutdown check sees the new source.
            UpdateMusicPlayHead();
            UpdateShutDownMusic();
        }

        private void UpdateShutDownMusic()
        {
            if (shutDownMusic != shutDownMusicOld)
            {
                AudioSource audioSource = GetMusic(AmbienceCurrent);
                if (shutDownMusic)
                {
                    if (audioSource) // Muet la mur qui joue
                    {
                        // Remembers which source was muted and at what volume, so clearing the
                        // flag restores only that source to that level.
                        shutDownMusicAudioSource = audioSource;
                        shutDownMusicVolume = shutDownMusicAudioSource.volume;
                        StartCoroutine(Fade(shutDownMusicAudioSource, shutDownMusicAudioSource.volume, 0, 1));
                    }
                }
                else
                {
                    // If the current music has changed since muting, nothing is faded back here.
                    if (shutDownMusicAudioSource && shutDownMusicAudioSource == audioSource)
                    {
                        StartCoroutine(Fade(audioSource, audioSource.volume, shutDownMusicVolume, 1));
                    }
                }
                shutDownMusicOld = shutDownMusic;
            }
        }

        /// <summary>
        /// While the current and previous music play, their times are copied into musicTimeMap, so
        /// a source OnEnterStage later creates for the same path starts from there. Atmosphere
        /// times go into the same map under the atmosphere path.
        /// </summary>
        void UpdateMusicPlayHead()
        {
            AudioSource audioSource = GetMusic(AmbienceCurrent);
            AudioSource atmosphereSource = GetAtmosphere(AmbienceCurrent);

            AudioSource previousAudioSource = GetMusic(AmbiencePrevious);
            AudioSource previousAtmosphereSource = GetAtmosphere(AmbiencePrevious);
            if (audioSource && audioSource.isPlaying)
            {
                musicTimeMap[ambienceMusicMap[AmbienceCurrent]] = audioSource.time;
            }
            if (atmosphereSource)
            {
                musicTimeMap[ambienceAtmosphereMap[AmbienceCurrent]] = atmosphereSource.time;
            }
            if (previousAudioSource && previousAudioSource.isPlaying)
            {
                musicTimeMap[ambienceMusicMap[AmbiencePrevious]] = previousAudioSource.time;
            }

            if (previousAtmosphereSource && previousAtmosphereSource.isPlaying)
            {
                musicTimeMap[ambienceAtmosphereMap[AmbiencePrevious]] = previousAtmosphereSource.time;
            }

            // End of clip: the saved time is cleared so the replay starts at 0, the old source is
            // dropped, and a new one fades in after twice the random delay, 6 to 18 seconds with
            // the defaults.
            if (audioSource && audioSource.time >= audioSource.clip.length)
            {
                musicTimeMap[ambienceMusicMap[AmbienceCurrent]] = 0;
                Destroy(audioSource.gameObject);
                StartCoroutine(AnimateMusic(CreateMusic(AmbienceCurrent), 0, appPrefManager.musicVolume, musicFadeInTime, ObtainMusicDelay() * 2));
            }
        }

        /// <summary>
        /// Drops the oldest entry and puts the new stage first. From [Map, Map, Map], pushing Apple
        /// gives [Apple, Map, Map], then Map gives [Map, Apple, Map], then Apple gives [Apple, Map,
        /// Apple].
        /// </summary>
        public void PushAmbience(ScTreasure.StageChoice ambience)
        {
            ambienceHistory.RemoveAt(ambienceHistory.Count - 1);
            ambienceHistory.Insert(0, ambience);
        }

        ScTreasure.StageChoice AmbienceCurrent
        {
            get
            {
                return ambienceHistory[0];
            }
        }

        ScTreasure.StageChoice AmbiencePrevious
        {
            get
            {
                return ambienceHistory[1];
            }
        }

        ScTreasure.StageChoice AmbienceBeforePrevious
        {
            get
            {
                return ambienceHistory[2];
            }
        }

        AudioSource CreateMusic(ScTreasure.StageChoice ambience)
        {
            // Returns null for a stage without music but still stores that null, so GetMusic then
            // reports no source. Playback begins at the saved time for the clip path.
            AudioSource music = ambienceMusicMap.ContainsKey(ambience) ? SoundMgr.PlaySoundOnCam(ambienceMusicMap[ambience], appPrefManager.musicVolume, false, musicTimeMap[ambienceMusicMap[ambience]]) : null;
            musicAudioMap[ambience] = music;

            // While music is shut down, a newly made source is muted and recorded, so clearing the
            // flag can fade it back in.
            if (shutDownMusic && music)
            {
                shutDownMusicVolume = music.volume;
                shutDownMusicAudioSource = music;
                music.volume = 0;
            }

            return music;
        }

        AudioSource CreateAtmosphere(ScTreasure.StageChoice ambience)
        {
            // Same pattern as CreateMusic, but true is passed as the third argument and the start
            // offset comes from atmosphereTimeMap by stage.
            AudioSource atmosphere = ambienceAtmosphereMap.ContainsKey(ambience) ? SoundMgr.PlaySoundOnCam(ambienceAtmosphereMap[ambience], appPrefManager.musicVolume, true, atmosphereTimeMap[ambience]) : null;
            atmosphereAudioMap[ambience] = atmosphere;
            return atmosphere;
        }

        AudioSource GetMusic(ScTreasure.StageChoice atmosphere)
        {
            if (!musicAudioMap.ContainsKey(atmosphere))
            {
                return null;
            }
            return musicAudioMap[atmosphere];
        }

        AudioSource GetAtmosphere(ScTreasure.StageChoice atmosphere)
        {
            if (!atmosphereAudioMap.ContainsKey(atmosphere))
            {
                return null;
            }
            return atmosphereAudioMap[atmosphere];
        }

        /// <summary>
        /// Reuses the stored source if it is still alive, otherwise makes a fresh one.
        /// </summary>
        AudioSource ObtainMusic(ScTreasure.StageChoice ambience)
        {
            return GetMusic(ambience) ? GetMusic(ambience) : CreateMusic(ambience);
        }

        AudioSource ObtainAtmosphere(ScTreasure.StageChoice ambience)
        {
            return GetAtmosphere(ambience) ? GetAtmosphere(ambience) : CreateAtmosphere(ambience);
        }

        /// <summary>
        /// Returns null for a stage with no music, so two such stages compare equal in
        /// OnEnterStage.
        /// </summary>
        string GetAmbienceMusic(ScTreasure.StageChoice ambience)
        {
            if (!ambienceMusicMap.ContainsKey(ambience))
            {
                return null;
            }
            return ambienceMusicMap[ambience];
        }

        string GetAmbienceAtmosphere(ScTreasure.StageChoice ambience)
        {
            if (!ambienceAtmosphereMap.ContainsKey(ambience))
            {
                return null;
            }
            return ambienceAtmosphereMap[ambience];
        }

        /// <summary>
        /// Pushes the stage, then chooses one of five transitions from the three history slots.
        /// Each branch that starts the random-effects loop calls StopAllCoroutines first, which
        /// also cancels any fade still running, so at most one effects loop is active.
        /// </summary>
        public void OnEnterStage(ScTreasure.StageChoice ambience)
        {
            this.PushAmbience(ambience);

            // Map entered with Map already previous, as with the initial history. CreateMusic(Map)
            // yields null, so AnimateMusic ends at once and only the map atmosphere and effects
            // remain.
            if (AmbienceCurrent == ScTreasure.StageChoice.Map && AmbiencePrevious == ScTreasure.StageChoice.Map)
            {
                StopAllCoroutines();
                StartCoroutine(AnimateMusic(CreateMusic(ambience), 0, appPrefManager.musicVolume, musicFadeInTime, ObtainMusicDelay()));
                StartCoroutine(AnimateRandomFx(Random.Range(1f, 3f)));
                CreateAtmosphere(ambience);
            }
            else if (AmbienceCurrent == ScTreasure.StageChoice.Map) // Enter Map
            {
                // Back to the map from a stage: the stage atmosphere is swapped for the map one,
                // and the stage music is ducked to 55% instead of stopped (0.8 becomes 0.44), so a
                // return to the same stage can lift it back. Coroutines are not stopped, so the
                // effects loop keeps running and switches to the Map pool, since it reads
                // AmbienceCurrent on each pass.
                if (GetAtmosphere(AmbiencePrevious))
                {
                    Destroy(GetAtmosphere(AmbiencePrevious).gameObject);
                }
                CreateAtmosphere(AmbienceCurrent);

                AudioSource music = GetMusic(AmbiencePrevious);

                if (music)
                {
                    StartCoroutine(AnimateMusic(music, music.volume, music.volume * 0.55f, musicFadeOutTime));
                }
            }
            else
            {
              if (AmbiencePrevious == ScTreasure.StageChoice.Map && AmbienceBeforePrevious == AmbienceCurrent)  // Return from Map to the same stage
              {
                    // History like [Apple, Map, Apple]: the previous slot is the map, so its
                    // atmosphere is removed. The ducked source is raised to the preference volume;
                    // if it is gone, a new one resumes from the saved time after a random delay.
                    StopAllCoroutines();
                    if (GetAtmosphere(AmbiencePrevious))
                    {
                        Destroy(GetAtmosphere(AmbiencePrevious).gameObject);
                    }
                    CreateAtmosphere(AmbienceCurrent);

                    AudioSource music = GetMusic(AmbienceCurrent);

                    if (music)
                    {
                        StartCoroutine(AnimateMusic(music, music.volume, appPrefManager.musicVolume, musicFadeOutTime));
                    }
                    else
                    {
                        StartCoroutine(AnimateMusic(CreateMusic(AmbienceCurrent), 0, appPrefManager.musicVolume, musicFadeInTime, ObtainMusicDelay()));
                    }

                    StartCoroutine(AnimateRandomFx(Random.Range(1f, 3f)));

                }else if (AmbiencePrevious == ScTreasure.StageChoice.Map && GetAmbienceMusic(AmbienceBeforePrevious) == GetAmbienceMusic(AmbienceCurrent))
                {
                    // A different stage with the same track, reached via the map, e.g. [Market,
                    // Map, Apple]. A new Market source starts at the old one's volume. Because
                    // musicTimeMap is keyed by path and was kept current while Apple was previous,
                    // it starts about where Apple's music left off. The old source is then
                    // destroyed so only one plays.
                    StopAllCoroutines();
                    if (GetAtmosphere(AmbiencePrevious))
                    {
                        Destroy(GetAtmosphere(AmbiencePrevious).gameObject);
                    }
                    CreateAtmosphere(AmbienceCurrent);

                    AudioSource music = GetMusic(AmbienceBeforePrevious);

                    if (music)
                    {
                        StartCoroutine(AnimateMusic(CreateMusic(AmbienceCurrent), music.volume, appPrefManager.musicVolume, musicFadeOutTime));
                        Destroy(music.gameObject);
                    }
                    else
                    {
                        StartCoroutine(AnimateMusic(CreateMusic(AmbienceCurrent), 0, appPrefManager.musicVolume, musicFadeInTime, ObtainMusicDelay()));
                    }

                    StartCoroutine(AnimateRandomFx(Random.Range(1f, 3f)));

                }else {
                    // Any other move: the outgoing music (taken from before-previous when the
                    // previous slot is the map) fades to 0 and is destroyed. The new track fades
                    // in after the fade-out plus musicDelayTime, 0.5 + 6 = 6.5 seconds with the
                    // defaults, so the two do not overlap.
                    StopAllCoroutines();

                    AudioSource music = GetMusic(AmbiencePrevious == ScTreasure.StageChoice.Map ? AmbienceBeforePrevious : AmbiencePrevious);
                    if (music)
                    {
                        StartCoroutine(AnimateMusic(music, music.volume, 0, musicFadeOutTime, 0, true));
                    }

                    // When coming via the map this is the map's atmosphere; a direct
                    // stage-to-stage move removes the old stage's.
                    AudioSource atmosphere = GetAtmosphere(AmbiencePrevious);
                    if (atmosphere)
                    {
                        Destroy(atmosphere.gameObject);
                    }

                    CreateAtmosphere(AmbienceCurrent);

                    StartCoroutine(AnimateMusic(CreateMusic(AmbienceCurrent), 0, appPrefManager.musicVolume, musicFadeInTime, musicFadeOutTime + musicDelayTime));
                    StartCoroutine(AnimateRandomFx(Random.Range(1f, 3f)));
                }
            }

        }

        public void OnLeaveStage(ScTreasure.StageChoice stage)
        {

        }

        /// <summary>
        /// Sets the start volume at once, so a delayed fade-in stays silent during the wait. It
        /// then runs Fade as a nested coroutine, waits for it, and destroys the source if asked and
        /// still alive. A null source ends it immediately.
        /// </summary>
        IEnumerator AnimateMusic(AudioSource audioSource, float origin, float target, float duration, float delay = 0, bool destroy = false)
        {
            if (!audioSource)
            {
                yield break;
            }

            audioSource.volume = origin;

            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            yield return StartCoroutine(Fade(audioSource, origin, target, duration));

            if (audioSource)
            {
                if (destroy)
                    Destroy(audioSource.gameObject);
            }
        }

        /// <summary>
        /// Linear fade driven by Time.deltaTime: with origin 0, target 1 and duration 0.5, the
        /// volume is 0.5 after 0.25 s. The loop ends early if the source is destroyed or already at
        /// target. The final assignment snaps to target, since elapsed rarely lands exactly on
        /// duration; with duration 0 it jumps straight there.
        /// </summary>
        IEnumerator Fade(AudioSource audioSource, float origin, float target, float duration)
        {
            if (audioSource)
            {
                audioSource.volume = origin;
            }
            else
            {
                yield break;
            }

            float elapsed = 0;

            while (elapsed < duration && audioSource && audioSource.volume != target)
            {
                if (audioSource)
                {
                    audioSource.volume = Mathf.Lerp(origin, target, elapsed / duration);
                }
                else
                {
                    yield break;
                }
                elapsed += Time.deltaTime;

                yield return null;
            }

            if (audioSource)
                audioSource.volume = target;

        }

        /// <summary>
        /// Endless loop that ends only through StopAllCoroutines or when this component stops
        /// running coroutines. Each pass waits a random interval, then plays one random clip from
        /// the current ambience's pool at volume 0.4. The pool is looked up on every pass, so it
        /// follows stage changes.
        /// </summary>
        IEnumerator AnimateRandomFx(float delay)
        {
            yield return new WaitForSeconds(delay);
            while (true)
            {
                yield return new WaitForSeconds(ObtainRandomFxInterval());

                List<string> soundList = ambienceRandomFxMap.ContainsKey(AmbienceCurrent) ? ambienceRandomFxMap[AmbienceCurrent] : null;

                if (soundList != null)
                {
                    // Integer Random.Range excludes the upper bound, so the index stays inside the
                    // list.
                    SoundMgr.PlaySoundOnCam(soundList[Random.Range(0, soundList.Count)], 0.4f);
                }

                yield return null;
            }
        }

        float ObtainMusicDelay()
        {
            // Unity's float Random.Range includes both ends, so the result lies in [centre -
            // variance, centre + variance].
            return Random.Range(musicDelayTime - musicDelayTimeVariance, musicDelayTime + musicDelayTimeVariance);
        }

        float ObtainRandomFxInterval()
        {
            return Random.Range(randomFxInterval - randomFxIntervalVariance, randomFxInterval + randomFxIntervalVariance);
        }
    }
}
