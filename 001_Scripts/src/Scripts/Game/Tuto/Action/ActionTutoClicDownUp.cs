/*
 * Tutorial step that sets the hand Animator's Drag bool to the down flag when it starts. On each
 * DoActionEvent call it reports whether layer 0 has left the Down or Up state that matches that
 * flag.
 */
using UnityEngine;
using TalreLin.BigNumbers.Actions;

namespace TalreLin.BigNumbers.Tuto.Action
{
    public class ActionTutoClicDownUp : ActionTutobase
    {
        private readonly bool m_IsDown;
        private string m_StateName = "Touch";

        public ActionTutoClicDownUp(GameObject _go, bool _down) : base(_go)
        {
            m_IsDown = _down;

            if (m_IsDown)
                m_StateName = "Down";
            else
                m_StateName = "Up";

            StartActionEvent += () =>
            {
                m_Anim.SetBool("Drag", m_IsDown);
            };
            DoActionEvent += () =>
            {
                return !m_Anim.GetCurrentAnimatorStateInfo(0).IsName(m_StateName);
            };
        }
    }
}
