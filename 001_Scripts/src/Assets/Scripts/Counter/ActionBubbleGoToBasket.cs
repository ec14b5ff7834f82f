/*
 * Shows the basket's "Bubble" child with the negative of the asked number, colored and sized by
 * its digit count. The bubble flies from a start point to the basket's negative sign over 1.5 s,
 * with eased x and y. Over that time it scales up, holds, then shrinks. The target is read every
 * frame, so the bubble follows the sign if the sign moves. The bubble is hidden on the last frame,
 * on EndAction and Abort, or through HideBubble.
 */
using UnityEngine;
using TalreLin.BigNumbers.Maths;
using static TalreLin.BigNumbers.Maths.InterpolateFct;
using TalreLin.BigNumbers.Actions;

using TalreLin.BigNumbers.Core.Models;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class ActionBubbleGoToBasket : ActionBase
    {
        private float m_Duration = 1.5f;

        private int m_NbAsked;

        private Color m_Color;

        private Vector3 m_StartingPos;

        private Vector3 m_EndingPos;

        BkCounter m_Counter;

        private float m_StartTime;

        ActionInterpolate m_ActionX;
        ActionInterpolate m_ActionY;
        ActionInterpolate m_ActionZ;

        GameObject m_GOBubble = null;

        public ActionBubbleGoToBasket( int _NbAsked, Color _color, BkCounter _Counter, Vector3 _StartingPos)
        {
            m_NbAsked = _NbAsked;
            m_Color = _color;
            m_Counter = _Counter;
            m_StartingPos = _StartingPos;
        }

        public override void StartAction() 
        {
            // The bubble is looked up by name under BkBasket.Inst only once per instance and then
            // cached.
            if(m_GOBubble == null)
            {
                Transform parent = BkBasket.Inst.transform;
                Transform trBubble = parent.Find("Bubble");
                m_GOBubble = trBubble.gameObject;
            }
            TextMesh text = m_GOBubble.transform.GetComponentInChildren<TextMesh>(true);
            text.text = (-m_NbAsked).ToString();
            // Number of digits for positive values: 250 gives floor(2.39) + 1 = 3.
            int nbDigit = Mathf.FloorToInt( Mathf.Log10(m_NbAsked) ) + 1;

            if( nbDigit < 3)
            {
                text.characterSize = 0.15f;
            }
            else
            {
                // One or two digits keep size 0.15; three give 0.13, four give 0.11, so each extra
                // digit shrinks the text by 0.02.
                text.characterSize = 0.15f - 0.02f * (nbDigit - 2);
            }

            text.color = m_Color;
            m_GOBubble.transform.position = m_StartingPos;
            m_GOBubble.SetActive(true);

            m_StartTime = Time.time;
        }

        public override bool Update_LL() 
        {
            if( m_GOBubble == null )
            {
                return false;
            }

            m_EndingPos = BkBasket.Inst.m_SignNegSubstract.transform.position;

            float t = Time.time - m_StartTime;
            Vector3 v;
            // The eased offset starts at 0 and is added to the start position, ending at the
            // sign's current position.
            v.x = m_StartingPos.x + InterpolateFct.Interpol(Equations.BackEaseIn, t, 0.0f, m_EndingPos.x - m_StartingPos.x, m_Duration);
            v.y = m_StartingPos.y + InterpolateFct.Interpol(Equations.QuadEaseOut, t, 0.0f, m_EndingPos.y - m_StartingPos.y, m_Duration);
            // The fixed z of -15 keeps the bubble at the same depth throughout its flight.
            v.z = -15f;
            m_GOBubble.transform.position = v;

            float MaxScale = 1.4f;
            float toScale = MaxScale;
            // With 1.5 s, the first 0.375 s ramps the scale linearly from 0 to 1.4 (0.7 at t =
            // 0.1875). The middle holds 1.4, and the last 0.375 s drops it linearly to 0.8.
            if( t < m_Duration / 4.0f)
            {
                toScale = MaxScale * 4.0f * t / m_Duration;
            }
            if( t > m_Duration * 3.0f/4.0f)
            {
                float tFinal = (t - m_Duration * 3.0f/4.0f)  * 4.0f / m_Duration;
                toScale = MaxScale - (MaxScale - 0.8f) * tFinal;
            }
            m_GOBubble.transform.localScale = new Vector3(toScale, toScale, 1.0f);

            // The bubble is hidden on the frame its time runs out.
            if( Time.time >= m_StartTime + m_Duration)
            {
                m_GOBubble.SetActive(false);
                return false;
            }
            return true;
        }

        public override void Abort()
        {
            EndAction();

            base.Abort();
        }

        public override void EndAction()
        {
            if( m_GOBubble != null )
            {
                m_GOBubble.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the bubble on request from outside code.
        /// </summary>
        public void HideBubble()
        {
            if( m_GOBubble != null )
            {
                m_GOBubble.SetActive(false);
            }
        }
    }
}
