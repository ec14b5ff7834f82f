/*
 * Carousel entry whose buy options are the direct children of m_Root; SetActiveBuyOptions switches
 * every one of those children on or off, but not m_Root itself.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Menus.ParentZone
{
    public class BT_AddPannel : MonoBehaviour
    {
        public GameObject m_Root;
        void Start()
        {

        }

        void Update()
        {

        }
        public void SetActiveBuyOptions(bool isActive)
        {
            int _n = m_Root.transform.childCount;
            for (int i = 0; i < _n; i++)
            {
                m_Root.transform.GetChild(i).gameObject.SetActive(isActive);
            }
        }
    }
}
