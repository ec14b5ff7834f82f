/*
 * Plays two short, fading effects on its own GameObject: a scale pulse and a rocking rotation
 * around z. StartBounce and StartNoNo each raise a flag and stamp the shared m_StartTime, and
 * Update runs each raised effect until m_TimeBounceLength has passed. Because the start time is
 * shared, starting one effect also restarts the clock of the other. The rest scale is read in
 * Start and can be read again with CopyScale.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class AutoBounce : MonoBehaviour
    {
        private Vector3 m_StartScale = Vector3.one;
        private float m_StartTime = 0;
        private float m_TimeBounceLength = 0.8f;
        private float m_BounceStrength = 0.6f;
        private float m_NoNoStrength = 45.0f;
        private bool m_DoBounce = false;
        private bool m_DoNoNo = false;

        void Start()
        {
            m_StartScale = transform.localScale;
        }

        // Update is called once per frame
        void Update()
        {
            if (m_DoBounce)
            {
                Vector3 v = Vector3.one;
                float DeltaT = Time.time - m_StartTime;
                if (DeltaT > m_TimeBounceLength)
                {
                    m_DoBounce = false;
                    // At the end the exact rest scale is put back, so the pulse leaves no leftover
                    // from the sine.
                    v = m_StartScale;
                }
                else
                {
                    // The sine makes about 3.5 swings over the length, and exp(-3t/length) shrinks
                    // them to about 5% by the end. At DeltaT 0 the sine is 0, so the scale starts
                    // at the rest value. Z scale stays 1.
                    float Scale = m_StartScale.x * (1f + m_BounceStrength * Mathf.Sin(DeltaT * 7f * 3.14f / m_TimeBounceLength) * Mathf.Exp(-DeltaT / m_TimeBounceLength * 3f));
                    v = new Vector3(Scale, Scale, 1);
                }
                gameObject.transform.localScale = v;
            }

            if (m_DoNoNo)
            {
                Vector3 v = Vector3.zero;
                float DeltaT = Time.time - m_StartTime;
                if (DeltaT > m_TimeBounceLength)
                {
                    m_DoNoNo = false;
                }
                else
                {
                    // Same swing and fade as the bounce, but scaled by m_NoNoStrength and the rest
                    // x scale, and used as a z angle in degrees.
                    float Angle = m_StartScale.x * (1f + m_NoNoStrength * Mathf.Sin(DeltaT * 7f * 3.14f / m_TimeBounceLength) * Mathf.Exp(-DeltaT / m_TimeBounceLength * 3f));
                    v = new Vector3(0, 0, Angle);
                }
                // On the final frame v is still zero, so the rotation is set back to 0.
                gameObject.transform.eulerAngles = v;
            }
        }

        public void CopyScale()
        {
            m_StartScale = transform.localScale;
        }

        public	void	StartBounce()
        {
            m_DoBounce = true;
            m_StartTime = Time.time;
        }

        public	void	StartNoNo()
        {
            m_DoNoNo = true;
            m_StartTime = Time.time;
        }
    }
}
