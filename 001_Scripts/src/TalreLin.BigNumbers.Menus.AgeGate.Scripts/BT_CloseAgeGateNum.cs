/*
 * Close button for the digit gate: releasing it, or pressing Escape during ManualUpdate, hides the
 * gate through Reset and reports the current analytics level as failed.
 */
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Menus.AgeGate.Scripts
{
    public class BT_CloseAgeGateNum : Touchable
    {
        [SerializeField]     private AgeGatePopUpNum m_AgeGate;

        public override void OnTouchUp()
        {
            base.OnTouchUp();
            m_AgeGate.Reset();
            
            ProfileContextManager.Instance.m_AnalyticsMgr.FailCurrentLevel();
        }

        public override void ManualUpdate()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnTouchUp();
            }
        }
    }
}
