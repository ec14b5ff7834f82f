using UnityEngine;
using TalreLin.BigNumbers.Actions;

namespace TalreLin.BigNumbers.Tuto.Action
{
    /// <summary>
    /// Triggers the quick click animation and tracks whether the animator is in ClicRapide.
    /// </summary>
    public class ActionTutoClic : ActionTutobase
    {
        private bool m_HasStartClic = false;

        public ActionTutoClic(GameObject _HandAnim) : base(_HandAnim)
        {
            StartActionEvent += () =>
            {
                m_Anim.SetTrigger("ClicRapide");
            };
            DoActionEvent += () =>
            {
                // Until the state has been seen, every call returns true; after that the result
                // follows whether the animator is in ClicRapide.
                if (!m_HasStartClic)
                {
                    m_HasStartClic = m_Anim.GetCurrentAnimatorStateInfo(0).IsName("ClicRapide");
                    //attend le debut de l anim si y'en a pas d'anim on renvois quand meme vrai pour qu on revienne pas en try again a la prochaine frame
                    return true;
                }
                return m_Anim.GetCurrentAnimatorStateInfo(0).IsName("ClicRapide");
            };
        }
    }
}
