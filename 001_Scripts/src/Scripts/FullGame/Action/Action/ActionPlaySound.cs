/*
 * Plays a named sound through SoundMgr after an optional delay, and finishes once the clip's
 * length has elapsed. StartAction stamps the start in fixed time; Update_LL starts playback when
 * the delay has passed, then compares game time with the clip length. Finishing calls EndAction,
 * which destroys the AudioSource's GameObject.
 */
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Sound;
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionPlaySound : ActionBase
    {
        private float m_StartTime;
        private float m_StartTimeStamp;
        public readonly float m_WaitLength;
        public readonly string m_SoundName;
        public readonly float m_Volume;
        public bool m_DoAction;
        public AudioSource m_SoundSource;
        private bool m_Started;

        public ActionPlaySound(string _SoundName, float _Volume, float _WaitLength)
        {
            m_SoundName = _SoundName;
            m_WaitLength = _WaitLength;
            m_Volume = _Volume;
        }

        public static ActionPlaySound CreatePlaySoundDefault(string _SoundName)
        {
            // Full volume and no delay.
            return new ActionPlaySound(_SoundName, 1, 0);
        }

        public override void StartAction()
        {
            m_StartTime = UnityEngine.Time.fixedTime;
            m_DoAction = true;
            m_Started = false;
        }

        public bool IsFinished()
        {
            // A sound not yet played counts as unfinished; a source that is gone after playing
            // counts as finished.
            if (m_SoundSource == null && !m_Started)
                return false;
            if (m_SoundSource == null && m_Started)
                return true;
            if (Time.time - m_StartTimeStamp >= m_SoundSource.clip.length)
                return true;
            return false;
        }

        public override bool Update_LL()
        {
            // The delay runs on Time.fixedTime and the comparison is strict. With a wait of 0.5
            // started at 10, playback begins on the first update after fixedTime passes 10.5.
            if (!m_Started && m_SoundSource == null &&
                Time.fixedTime > m_StartTime + m_WaitLength)
            {
                m_SoundSource = SoundMgr.PlaySoundOnCam(m_SoundName, m_Volume, false, 0.0f);

                // From here the playback length is measured on Time.time, starting at this stamp
                // and compared with the clip length.
                m_StartTimeStamp = UnityEngine.Time.time;
                m_Started = true;
            }
            else if (m_SoundSource != null && Time.time - m_StartTimeStamp >= m_SoundSource.clip.length)
            {
                m_DoAction = false;
            }
            // Runs on the same tick that detects the end, so the source is destroyed before false
            // reaches the owner.
            if (!m_DoAction) EndAction();
            return m_DoAction;
        }

        public void Stop()
        {
            // Destroys the whole GameObject holding the AudioSource; Unity carries this out at the
            // end of the frame.
            if (m_SoundSource != null)
                UnityEngine.Object.Destroy(m_SoundSource.gameObject);
        }

        public override void EndAction()
        {
            Stop();
        }
    }
}
