/*
 * Base for tutorial actions: keeps the hand object and its Animator, looked up once in the
 * constructor, for subclasses' event handlers to drive.
 */
using UnityEngine;
using UnityEngine.Rendering;
using TalreLin.BigNumbers.Actions;

namespace TalreLin.BigNumbers.Tuto.Action
{
    /// <summary>
    /// An action with an object to animate
    /// </summary>
    public class ActionTutobase : ActionDelegate
    {
        protected GameObject m_Hand;
        protected Animator m_Anim;

        public ActionTutobase(GameObject _HandAnim) : base()
        {
            m_Hand = _HandAnim;
            m_Anim = _HandAnim.GetComponent<Animator>();
        }
    }
}
