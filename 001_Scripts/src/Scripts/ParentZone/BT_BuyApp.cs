/*
 * Purchase button for one app configuration. At Start it hides its parent object when the app
 * cannot be bought. A touch that ends without moving more than 0.005 of the viewport since
 * touch-down opens the buy dialog. When an age gate is assigned, that dialog opens only through
 * the gate.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Menus.ParentZone
{
    using Utilities;
    using App;
    using AgeGate.Scripts;

    public class BT_BuyApp : Touchable
    {
        public com.talrelin.store.AppConfig m_AppConf;
        public AgeGatePopUp m_AgaGate;

        bool m_HasBeenDraged;
        void Start()
        {
            if(!ProfileContextManager.Instance.rateApp.CanBuyApp(m_AppConf))
            {
                // Deactivates the parent, not only this button, so the whole entry disappears.
                transform.parent.gameObject.SetActive(false);
            }
        }

        Vector3 m_StartPos = Vector3.zero;
        Vector3 m_CurrenPos = Vector3.zero;

        void Buy()
        {
            ProfileContextManager.Instance.rateApp.OpenBuyAppDialog(m_AppConf);
        }

        Vector3 GetPos()
        {
            return Camera.main.ScreenToViewportPoint(Input.mousePosition);
        }

        public override void OnDrag()
        {
            base.OnDrag();
            m_CurrenPos = GetPos();
            // Once the threshold is passed, the flag stays set until the next touch-down, even if
            // the pointer comes back.
            if (Vector3.Distance(m_StartPos, m_CurrenPos) > 0.005f)
            {
                m_HasBeenDraged = true;
            }
        }

        public override void OnTouchDown()
        {
            base.OnTouchDown();
            m_HasBeenDraged = false;
            m_StartPos = GetPos();
        }

        public override void OnTouchUp()
        {
            base.OnTouchUp();
            if(!m_HasBeenDraged)
            {
                if(m_AgaGate!=null)
                {
                   // Buy is passed to the gate as the action to run after it, with a key built
                   // from "BuyApp" and the app name.
                   m_AgaGate.Open(new AgeGatePopUp.PassThroughAction(Buy), "BuyApp" + m_AppConf.GetAppName());
                }
                else
                {
                   Buy();
                }
                 
            }
        }
    }
}
