/*
 * Animates letterbox bars. After StartAction, black bars at the top and bottom grow linearly from
 * zero to an eighth of the screen height over m_ApparitionLength seconds of fixed time. They then
 * stay until StartDisappearing is called, after which they shrink to zero and the action ends.
 * Update_LL advances the state and recomputes both rectangles, and OnGUI draws them.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    // action draws black bars at the top and bottom of the screen
    public class ActionFakeCinemaScreen : ActionBase
    {
        public enum State
        {
            Invisible,
            Appearing,
            Visible,
            Disappearing,
        }

        /// <summary>
        /// This holds the enum default, Invisible, until StartAction runs, and OnGUI draws nothing
        /// while it is Invisible.
        /// </summary>
        public State m_State;

        public float m_StartTime;
        public float m_ApparitionLength = 1;
        public float m_BlackRectHeight;
        public float m_BlackRectHeightFinal;

        public Rect m_RectTop;
        public Rect m_RectBottom;

        public Texture2D m_Tex;


        public ActionFakeCinemaScreen()
        {
            m_Tex = Resources.Load("Images/Fx/white64") as Texture2D;
        }

        public override void StartAction()
        {
            m_StartTime = Time.fixedTime;
            m_State = State.Appearing;

            m_BlackRectHeight = 0;
            // This uses integer division, so a 1080-pixel screen gives 135. The height is fixed at
            // start, so a later resize keeps the old bar height while ComputeRect follows the new
            // width.
            m_BlackRectHeightFinal = Screen.height / 8;

            ComputeRect();
        }

        /// <summary>
        /// The shrink always starts from the full final height, even when this is called while the
        /// bars are still appearing.
        /// </summary>
        public void StartDisappearing()
        {
            m_StartTime = Time.fixedTime;
            m_State = State.Disappearing;
        }

        public override bool Update_LL()
        {
            switch (m_State)
            {
                case State.Appearing:
                    // Example: on a 1080-pixel screen with a length of 1, a quarter second in
                    // gives 135 * 0.25 = 33.75.
                    m_BlackRectHeight = (Time.fixedTime - m_StartTime) * m_BlackRectHeightFinal / m_ApparitionLength;
                    if (Time.fixedTime > m_StartTime + m_ApparitionLength)
                    {
                        m_State = State.Visible;
                        m_BlackRectHeight = m_BlackRectHeightFinal;
                    }
                    break;
                case State.Disappearing:
                    m_BlackRectHeight = m_BlackRectHeightFinal - (Time.fixedTime - m_StartTime) * m_BlackRectHeightFinal / m_ApparitionLength;
                    if (Time.fixedTime > m_StartTime + m_ApparitionLength)
                    {
                        m_State = State.Invisible;
                        m_BlackRectHeight = 0;
                        ComputeRect();
                        // Returning false makes the base Update end the action.
                        return false;
                    }
                    break;
            }
            ComputeRect();
            return true;
        }

        public void ComputeRect()
        {
            m_RectTop.x = 0;
            m_RectTop.y = 0;
            m_RectTop.width = Screen.width;
            m_RectTop.height = m_BlackRectHeight;

            m_RectBottom.x = 0;
            m_RectBottom.y = Screen.height - m_BlackRectHeight;
            m_RectBottom.width = Screen.width;
            m_RectBottom.height = m_BlackRectHeight;
        }

        public override void OnGUI()
        {
            if (m_State != State.Invisible)
            {
                var l_Color = GUI.color;
                // The white texture tinted black yields solid bars, and the previous GUI color is
                // restored afterwards.
                GUI.color = Color.black;
                GUI.DrawTexture(m_RectTop, m_Tex);
                GUI.DrawTexture(m_RectBottom, m_Tex);
                GUI.color = l_Color;
            }
        }
    }
}
