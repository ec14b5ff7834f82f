namespace TalreLin.BigNumbers.Menus.ParentZone
{
	using UnityEngine;
	using TalreLin.BigNumbers.App;
	using TalreLin.BigNumbers.Utilities;

	/// <summary>
	/// Bt onglet parent corner.
	/// </summary>
	public class BT_OngletParentCorner : Touchable
	{
		/// <summary>
		/// The m animator.
		/// </summary>
		Animator m_Animator = null;

		/// <summary>
		/// The m page.
		/// </summary>
		public GameObject m_Page = null;

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			m_Animator = GetComponent<Animator>();
		}

		/// <summary>
		/// Uns the clic.
		/// </summary>
		public void UnClic()
		{		
			// The animator is touched only while active and initialized. The page is hidden either
			// way.
			if (this.gameObject.activeSelf) 
			{
				if (m_Animator.isInitialized == true)
				{
					m_Animator.SetBool("Active", false);
					m_Animator.SetBool("Clic", false);
				}
			}
			m_Page.SetActive(false);
		}

		/// <summary>
		/// Clic this instance.
		/// </summary>
		public void Clic()
		{
			// Iterates over a snapshot and skips null entries. The list includes this tab, which
			// is unclicked here and then reactivated below.
			BT_OngletParentCorner[] aOng = Pn_ParentZone.Instance.m_lBT.ToArray();
			for (int i = 0; i < aOng.Length; ++i)
			{
				if (aOng[i] != null)
				{
					aOng[i].UnClic();
				}
			}

			m_Page.SetActive(true);

			if (this.gameObject.activeSelf) 
			{
				if (m_Animator.isInitialized == true)
				{
					m_Animator.SetBool("Active", true);
					m_Animator.SetBool("Clic", true);
				}
			}	

			// The page may have an inactive parent, so it is checked in the hierarchy after
			// SetActive.
			if(m_Page.name == "Onglet2" &&  m_Page.activeInHierarchy)
			{
				BT_CloseGameObject.Instance.BuyMode = true;
			}

			ProfileContextManager.Instance.m_AnalyticsMgr.EnterMenuPage("ParentZone" + m_Page.name, false);
		}
			
		/// <summary>
		/// Raises the touch up event.
		/// </summary>
		public override void OnTouchUp()
		{
			base.OnTouchUp();

			Clic();
		}

	}
}
