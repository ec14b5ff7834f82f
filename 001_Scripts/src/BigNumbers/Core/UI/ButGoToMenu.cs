/*
 * Menu button whose touch-up saves through ScTreasure and then loads the ScIntroPuzzle scene. The
 * static Inst, set by the last awakened instance, lets SetVisible show or hide its parent.
 */
using TalreLin.BigNumbers.Menus.Loading;
using TalreLin.BigNumbers.Utilities;

namespace TalreLin.BigNumbers.Core.UI
{
	public class ButGoToMenu : Touchable
	{
		private static ButGoToMenu Inst;

		private void Awake()
		{
			Inst = this;
		}

		public static void SetVisible(bool _b)
		{
			Inst.transform.parent.gameObject.SetActive(_b);
		}

		public override void OnTouchUp()
		{
			base.OnTouchUp();
			ScTreasure.Inst.Save();
			ScLoading.LoadLevel("ScIntroPuzzle");
		}
	}
}
