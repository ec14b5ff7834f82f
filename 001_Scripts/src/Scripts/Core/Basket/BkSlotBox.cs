/*
 * Animates a box opening or closing by showing one sprite of m_ASprite at a time over
 * m_OpeningLength seconds, and plays the frames in reverse when closing. Open starts the animation
 * or reverses it partway through. DoShine toggles a particle object tinted with the current
 * model's color.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class BkSlotBox : MonoBehaviour 
    {
        public SpriteRenderer[] m_ASprite;
        public GameObject m_ParticuleWriting;

        public float m_OpeningLength = 0.4f;
        bool m_IsOpen;

        public bool DoTest;

        bool m_IsMoving = false;
        float m_StartTime;

        void Start()
        {
            m_IsOpen = false;
            m_IsMoving = false;
            m_ParticuleWriting.SetActive(false);
        }

        void Update()
        {
            // DoTest is a serialized toggle that flips the box once and then resets itself.
            if (DoTest)
            {
                Open(!m_IsOpen);
                DoTest = false;
            }

            if (m_IsMoving)
            {
                float LengthNow = Time.time - m_StartTime;
                // With 5 sprites and a length of 0.4 s, at 0.1 s the index is ceil(1.25) = 2. It
                // is clamped to the range 0 to 4, and once the time passes the length, the last
                // frame stays shown.
                int index = Mathf.CeilToInt((LengthNow / m_OpeningLength) * m_ASprite.Length);

                index = index >= m_ASprite.Length ? m_ASprite.Length - 1 : index < 0 ? 0 : index;

                if (!m_IsOpen)
                {
                    index = m_ASprite.Length - 1 - index;
                }

                for (int i = 0; i < m_ASprite.Length; i++)
                    m_ASprite[i].gameObject.SetActive(i == index);

                if (LengthNow >= m_OpeningLength)
                {
                    m_IsMoving = false;
                }

            }
        }

        public void Open(bool _b)
        {
            if (m_IsOpen == _b) return;

            m_IsOpen = _b;

            if (m_IsMoving)
            {//Do not restart an animation, simply continue
                // Reversing partway mirrors the progress. If opening started at 10.0 and is
                // reversed at 10.1, the start moves to 9.8, so closing ends 0.1 s later, matching
                // the time already spent opening.
                float elapsed = (m_StartTime + m_OpeningLength) - Time.time;
                m_StartTime = Time.time - elapsed;
            }
            else
            {
                m_StartTime = Time.time;
            }

            m_IsMoving = true;
        }

        public void DoShine(bool _b)
        {
            m_ParticuleWriting.SetActive(_b);
            if (_b)
            {
                foreach (var p in m_ParticuleWriting.transform.GetComponentsInChildren<ParticleSystem>())
                    p.startColor = BkBasket.Inst.GetCurrentModel().GetColor();	
            }
        }

        public bool IsClosedAndNotMoving()
        {
            // True only when the box is closed and its animation has ended.
            return !m_IsOpen && !m_IsMoving;
        }
    }
}
