/*
 * Root of the menu bubbles: on Start it initialises each non-null child bubble, collapses itself
 * to zero scale, queues a bounce back to full size, then applies Refresh. Refresh always activates
 * the puzzle bubble and shows the parents bubble only when the app context allows the parent area.
 * Update advances the appearance animation.
 */
using System.Collections.Generic;
using TalreLin.BigNumbers.Actions;
using static TalreLin.BigNumbers.App.ProfileContextManager;
using static TalreLin.BigNumbers.Maths.InterpolateFct;
using UnityEngine;
using Zenject;

namespace TalreLin.BigNumbers.Menus.IntroPuzzle
{
    public class MenuBubble : MonoBehaviour
    {
        [Inject]
        private Ralvania.Profiles.IProfile profile;
        
        [SerializeField]     private BubbleChild           m_BblPuzzle;
        [SerializeField]     private BubbleChild           m_BblParents;

        private void Start()
        {
            for (int i = 0; i < m_LBubble.Count; ++i)
            {
                if (m_LBubble[i] != null)
                {
                    m_LBubble[i].Init();
                }
            }
            transform.localScale = Vector3.zero;
            actionManager.Start();
            actionManager.Add(ComputeActApparition());
            Refresh();
        }

        public void Refresh()
        {
            m_BblPuzzle.Active(true);
            m_BblParents.gameObject.SetActive(AppContextService.CanShowParentArea() );
        }
        
        private ActionBase ComputeActApparition()
        {
            ActionSerie     ActS  = new ActionSerie();
            // Interpolates a uniform scale factor from 0 to 1 over 0.5 seconds with a bounce
            // ease-out.
            ActionInterpolate ActInt = new ActionInterpolate(Equations.BounceEaseOut,0.0f,1f, 0.5f);
            ActInt.m_UpdateValue  += delegate{ transform.localScale = Vector3.one * ActInt.GetValue();};
            ActS.AddAction(ActInt);
            
            return ActS;
        }
        
        private readonly ActionManager actionManager = new ActionManager();
        
        public List<BubbleChild> m_LBubble = new List<BubbleChild>();

        private void Update()
        {
            actionManager.Update();
        }
    }
}
