/*
 * Relays touches up the hierarchy. On touch-up the button passes its own object name to a
 * ButClickOnMe on its direct parent. Each level forwards the name further up, until a parent lacks
 * the component.
 */
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.UI
{
	public class ButClickOnMe : Touchable
	{
		private ButClickOnMe m_Parent;

		private void Start()
		{
			m_Parent = this.transform.parent.GetComponent<ButClickOnMe>();
		}

		public virtual void Child_OnTouchUp(string TouchedObjectName)
		{
			if (m_Parent)
			{
				m_Parent.Child_OnTouchUp(TouchedObjectName);
			}
		}

		public override void OnTouchUp()
		{
			base.OnTouchUp();
			if (m_Parent)
			{
				m_Parent.Child_OnTouchUp(base.gameObject.name);
			}
		}
	}
}
