/*
 * Handles the close control of a panel in the parents zone. In buy mode, a release leaves buy mode
 * and reselects the first tab without closing anything. Otherwise it deactivates m_ToClose, and
 * when that object is named "ParentsZone" it also reselects the first tab and reports the page
 * change. Escape runs the same path.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TalreLin.BigNumbers.App;

namespace TalreLin.BigNumbers.Menus.ParentZone
{
    public class BT_CloseGameObject : MonoBehaviour
    {
        public GameObject m_ToClose;
        public bool       BuyMode = false;
		/// <summary>
		/// Set by each instance's Start, so it refers to the last one started.
		/// </summary>
		public static BT_CloseGameObject Instance;
		
        void Start()
        {
            Instance = this;
        }

        /// <summary>
        /// Unity calls this when the mouse is released over this object's collider.
        /// </summary>
        void OnMouseUp()
		{
            if (BuyMode)
            {
                // Every tab is unclicked before ClicTab1, so exactly the "bouton1" tab ends up
                // selected.
                foreach (var item in Pn_ParentZone.Instance.m_lBT.ToArray())
                {
                    item.UnClic();
                }
                ClicTab1();
                BuyMode = false;
                ProfileContextManager.Instance.m_AnalyticsMgr.EnterMenuPage("ParentsZone", false);
                return;
            }
            m_ToClose.SetActive(false);
            if(m_ToClose.name == "ParentsZone")
            {
                ClicTab1();
                ProfileContextManager.Instance.m_AnalyticsMgr.EnterMenuPage("ScIntroPuzzle", false);
            }
                
        }

        void ClicTab1()
        {
            // Clicks every tab whose name is "bouton1"; if no tab has that name, nothing is
            // clicked.
            BT_OngletParentCorner[] lbt = Pn_ParentZone.Instance.m_lBT.ToArray();
            foreach (var item in lbt)
            {
                if(item.name == "bouton1")
                {
                    item.Clic();
                }
            }
        }
        // The Escape key (the back button on Android) closes the object too.
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Nothing happens while the target is inactive; in buy mode Escape leaves buy mode
                // instead of closing.
                if (m_ToClose.gameObject.activeInHierarchy)
                    OnMouseUp();
            }
        }

    }
}
