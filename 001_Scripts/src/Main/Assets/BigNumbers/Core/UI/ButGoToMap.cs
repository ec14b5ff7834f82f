/*
 * Back-to-map button reached through a static Inst slot. Touch-down shrinks its parent to 80%
 * scale, e.g. 1 becomes 0.8. Touch-up restores that scale, marks the back-click tutorial step
 * understood and, unless the basket is open or asked to open, transitions to the Map stage.
 */
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.UI
{
	public class ButGoToMap : Touchable
	{
		public static ButGoToMap Inst;

		private Vector3 originalScale;
		
		[SerializeField]
		private BkBasket bkBasket;

		private void Awake()
		{
			Inst = this;
			
		}

		private void Start()
		{
			// Captured in Start so the press-and-release scaling can restore the original size.
			originalScale = (Inst.transform.parent.localScale);
		}

		public static void SetVisible(bool _b)
		{
            if(Inst != null)
            {
                Inst.transform.parent.gameObject.SetActive(_b);
            }
		}

		public static bool IsVisible()
		{
			return Inst.transform.parent.gameObject.activeInHierarchy;
		}

		public override void OnTouchDown()
		{
			base.OnTouchDown();
			Inst.transform.parent.localScale = new Vector3(originalScale.x * 0.8f, originalScale.y * 0.8f, originalScale.z * 0.8f);
		}

		public override void OnTouchUp()
		{
			base.OnTouchUp();
			TutoManager.Instance.m_TutoClicPosition_Back.SetUnderstood(true);

			Inst.transform.parent.localScale = originalScale;
			// While the basket is open or opening, releasing the button only restores its scale.
			if (!bkBasket.IsOpenOrAskedToOpen())
			{
				Transition.GoTo(ScTreasure.StageChoice.Map);
			}
		}

		public static void ReturnToMap()
		{
			Transition.GoTo(ScTreasure.StageChoice.Map);
		}
	}
}
