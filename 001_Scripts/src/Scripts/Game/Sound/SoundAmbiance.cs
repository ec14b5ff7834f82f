/*
 * Looping ambient track that fades itself in on start and fades out every other SoundAmbiance
 * found in the scene, so only the newest one stays audible. Fades run as interpolations in a
 * private ActionManager that Update ticks, and they only change m_VolumeTmp. Update multiplies
 * that level by the music volume preference each frame, so moving the music slider also scales a
 * fade in progress. A fade-out can destroy the object and its source once the level reaches zero.
 */
using UnityEngine;
using TalreLin.BigNumbers.Actions;
using Zenject;
using System.Linq;
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.App;

namespace TalreLin.BigNumbers.Sound
{
    public class SoundAmbiance : MonoBehaviour
    {
        [Inject]
        AppPrefManager appPrefManager;

        readonly ActionManager mActManager = new ActionManager();

        [SerializeField]
        AudioClip m_Sound;
        [SerializeField]
        float m_Volume = 0;

        public AudioSource m_Source;

        /// <summary>
        /// Current fade level before the music preference is applied. With m_Volume 0.5 and a music
        /// volume of 0.8, the source peaks at 0.4.
        /// </summary>
        float m_VolumeTmp = 0;
        bool m_FadingOut = false;

        void Start()
        {
            mActManager.Start();
            m_Source = SoundMgr.PlaySoundOnCam(m_Sound, 0, true);
            // Parenting the source here ties its lifetime to this object.
            m_Source.gameObject.transform.parent = transform;

            Init();
        }

        void Init()
        {
            //arreter les autres ambiances
            var l = FindObjectsOfType<SoundAmbiance>().ToList();
            l.Remove(this);
            for (int i = 0; i < l.Count; i++)
                l[i].FadeOut();
            FadeIn();
        }

        private void Update()
        {
            mActManager.Update();
            if (m_Source)
                m_Source.volume = m_VolumeTmp * appPrefManager.musicVolume;
        }

        public void Restart()
        {
            m_Source.Stop();
            m_Source.Play();
        }
        public void FadeIn()
        {
            mActManager.Add(FadeIn_LL());
        }

        public void FadeOut(bool _destroy = true)
        {
            // Ignores repeated calls while a fade-out is running; the last step of FadeOut_LL
            // clears the flag.
            if (m_FadingOut) return;
            m_FadingOut = true;
            mActManager.Add(FadeOut_LL(_destroy));
        }

        /// <summary>
        /// Make the fade in of the volume
        /// </summary>
        private ActionBase FadeIn_LL()
        {
            ActionSerie m = new ActionSerie();

            ActionInterpolate ActInt = new ActionInterpolate(InterpolateFct.Equations.Linear, 0, m_Volume, 2);
            ActInt.m_UpdateValue += () =>
            {
                m_VolumeTmp = ActInt.GetValue();
            };
            m.AddAction(ActInt);

            return m;
        }

        private ActionBase FadeOut_LL(bool _destroy = true)
        {
            ActionSerie m = new ActionSerie();

            // Starts from the current level, so a fade-out that begins mid fade-in does not jump.
            ActionInterpolate ActInt = new ActionInterpolate(InterpolateFct.Equations.Linear, m_VolumeTmp, 0.0F, 2);
            ActInt.m_UpdateValue += () =>
            {
                m_VolumeTmp = ActInt.GetValue();
            };
            m.AddAction(ActInt);

            if (_destroy)
            {
                ActionDelegate a = new ActionDelegate();
                a.StartActionEvent += () =>
                {
                    Destroy(m_Source);
                    Destroy(gameObject);
                };
                m.AddAction(a);
            }

            ActionDelegate ad = new ActionDelegate();
            ad.StartActionEvent += () =>
            {
                m_FadingOut = false;
            };
            m.AddAction(ad);

            return m;
        }
    }
}
