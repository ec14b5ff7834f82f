/*
 * Fish item spawned by the fisherman. It reports itself as Model.Fish, turns its fish sprite on
 * once it is in the basket, and leaves the per-frame update and basket-move effect empty.
 */
using System;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Fishes
{
public class FishItem : ItemBase
{
	public SpriteRenderer m_SpriteFish;

	private float m_PosDecalZ = -0.1f;

	private Parallax.ParallaxMgr m_ParallaxMgr;

	public override Model GetModelName()
	{
		return Model.Fish;
	}

	private void Start()
	{
		// Unity returns a value between the two bounds even though they are given high-first, so
		// the result lies between -0.1 and -0.05.
		m_PosDecalZ = UnityEngine.Random.Range(-0.05f, -0.1f);
		if (m_IsInBasket)
		{
			m_SpriteFish.gameObject.SetActive(true);
		}
		
		
		this.m_Rigidbody = base.GetComponent<Rigidbody>();
		this.m_ParallaxMgr = Parallax.ParallaxMgr.FindParallaxMgr(base.gameObject);
		// An item outside the basket is expected to have a parallax manager above it, so this only
		// logs when neither holds.
		if (m_ParallaxMgr == null && !m_IsInBasket)
		{
			Debug.Log("Couille dans le potage: un item du basket n'est pas IsInBasket");
		}
	}

	public override void ManualUpdate()
	{
	}

	public override void OnTouchDown()
	{
		base.OnTouchDown();
	}

	public override void SetIsInBasket(bool _b)
	{
		base.SetIsInBasket(_b);
		if (_b)
		{
			this.m_SpriteFish.gameObject.SetActive(true);
		}
	}

	public override void FX_BasketMove(float Dx)
	{
	}
}
}
