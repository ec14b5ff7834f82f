/*
 * On each enable, snaps this object's world x to the first child of a configured parent. That
 * child is looked up once; if the parent has no children yet, the position is left unchanged and
 * the lookup is retried on the next enable.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.UI
{
	public class XAlignWithTransform : MonoBehaviour
	{
		[SerializeField]
		private Transform m_ParentToFollowOnEnable;

		private Transform m_ToFollow;

		private bool m_FirstAlignment = true;

		private void OnEnable()
		{
			if (m_FirstAlignment)
			{
				if (m_ParentToFollowOnEnable.childCount == 0)
				{
					return;
				}

				m_ToFollow = m_ParentToFollowOnEnable.GetChild(0);
				m_FirstAlignment = false;
			}
			Vector3 position = base.transform.position;
			position.x = m_ToFollow.position.x;
			base.transform.position = position;
		}
	}
}
