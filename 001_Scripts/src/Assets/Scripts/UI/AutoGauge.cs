/*
 * Builds a gauge at runtime: it instantiates a prefab as a child and caches its parts, loading
 * JaugePref from Resources when no prefab is assigned. SetPercent shows the end pieces and
 * stretches the middle bar, SetTimer writes rounded-up seconds to the optional Num text, and
 * SetJaugeColor tints the bar. Both bar setters return early until Init has run, so calls made
 * before Start do nothing.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Gauge
{
    public class AutoGauge : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_Prefab;

        private GameObject m_Fond;
        private GameObject m_Left;
        private GameObject m_Middle;
        private GameObject m_Right;
        private TextMesh m_Num;

        public bool IsFisher = false;

        void Start()
        {
            Init();
        }

        void Init()
        {
            if (m_Prefab == null)
            {
                m_Prefab = Resources.Load<GameObject>("JaugePref");
            }
            GameObject l_Jauge = GameObject.Instantiate(m_Prefab, Vector3.zero, Quaternion.identity);
            // Sets the flag right after Instantiate, before the clone's Start reads it later in
            // the frame.
            l_Jauge.GetComponent<Gauge>().IsFisher = IsFisher;
            // Scale and position are reset after parenting so the gauge sits at this object's
            // origin at its own scale.
            l_Jauge.transform.parent = this.transform;
            l_Jauge.transform.localScale = Vector3.one;
            l_Jauge.transform.localPosition = Vector3.zero;

            m_Fond = l_Jauge.transform.Find("MiniJauge1").gameObject;
            m_Left = l_Jauge.transform.Find("MiniJauge2").gameObject;
            m_Middle = l_Jauge.transform.Find("MiniJauge3").gameObject;
            m_Right = l_Jauge.transform.Find("MiniJauge4").gameObject;
            m_Num = null;
            Transform l_TNum = l_Jauge.transform.Find("Num");
            if (l_TNum != null)
            {
                m_Num = l_TNum.GetComponent<TextMesh>();
            }
        }

        public void SetPercent(float _Percent)
        {
            if (m_Left == null)
            {
                return;
            }
            // The left piece and the middle show for any positive value; the right piece shows
            // only at 1 or above.
            m_Left.SetActive(_Percent > 0f);
            m_Right.SetActive(_Percent >= 1f);
            m_Middle.SetActive(_Percent > 0f);

            float l_PercentClamp = Mathf.Clamp01(_Percent);

            Vector3 l_Position = m_Middle.transform.localPosition;
            // Values outside 0 to 1 are clamped: at 0.5 the middle sits at x -0.7325 with x scale
            // 5.75, and at 1 it sits at x 0 with x scale 11.5.
            l_Position.x = -1.465f * (1 - l_PercentClamp);
            m_Middle.transform.localPosition = l_Position;
            Vector3 l_Scale = m_Middle.transform.localScale;
            l_Scale.x = 11.5f * l_PercentClamp;
            m_Middle.transform.localScale = l_Scale;
        }

        public void SetTimer(float nbSeconds)
        {
            if (m_Num != null)
            {
                // Rounds up, so 2.1 s shows 3.
                m_Num.text =Mathf.Ceil(nbSeconds).ToString();
            }
        }

        public void SetJaugeColor(Color _col)
        {
            if (m_Left == null)
            {
                return;
            }
            m_Left.GetComponent<SpriteRenderer>().color = _col;
            m_Right.GetComponent<SpriteRenderer>().color = _col;
            m_Middle.GetComponent<SpriteRenderer>().color = _col;
        }
    }
}
