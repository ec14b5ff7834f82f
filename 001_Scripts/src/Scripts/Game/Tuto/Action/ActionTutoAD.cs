using TalreLin.BigNumbers.Actions;
using UnityEngine;
using UnityEngine.Rendering;

namespace TalreLin.BigNumbers.Tuto.Action
{
    /// <summary>
    /// Sends the hand's appear or disappear trigger when the action starts.
    /// </summary>
    public class ActionTutoAD : ActionTutobase
    {
        private readonly bool m_Appear = false;
        private string m_Trigger = "";

        public ActionTutoAD(GameObject _HandAnim, bool _appear) : base(_HandAnim)
        {
            m_Appear = _appear;

            if (m_Appear)
                m_Trigger = "Apparition";
            else
                m_Trigger = "Disparition";

            StartActionEvent += () =>
            {
                //Si on veut mettre en disparition alors qu'on y est deja ou qu'on est invisible dans ce cas en attend pas
                bool _b = true;
                // Appear triggers are always sent; only disappear is skipped when already hidden
                // or hiding.
                if (!m_Appear)
                {
                    if (m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Disparition") || m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Invisible"))
                        _b = false;
                }
                //on previent l'anim d'avoir a jouer suite au StartAction
                if (_b)
                    m_Anim.SetTrigger(m_Trigger);
            };
        }
    }
}
