using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Sound;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Apples
{
	public class ApAnimationSound : MonoBehaviour
	{
		float m_PlantTreeSound;

		public void Update ()
		{
			// Plays at most once per second, and only while the basket is closed.
			if (Time.time - m_PlantTreeSound >= 1 && !BkBasket.Inst.m_IsOpen) {
				SoundMgr.PlaySoundOnCam ("Sound/ApplePlantTree", 0.4F); // par precaution on attend la seconde un peu longue de l'animation 3
                m_PlantTreeSound = Time.time;
			}
		}
	}
}
