/*
 * Plays a random TransfoEjectItem sound, from variants 1 to 8, because Unity's integer
 * Random.Range excludes its upper bound.
 */
using TalreLin.BigNumbers.Sound;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Basket
{
	public class BkGetProut
	{
		public static void DoProut()
		{
			int num = Random.Range(1, 9);
			SoundMgr.PlaySoundOnCam("Sound/TransfoEjectItem#0" + num, 0.4f, false, 0f);
		}
	}
}
