/*
 * Defines the apple model: its red colours, the "TypeModel/Apple" prefab path loaded in the
 * constructor, and item creation that puts every new apple on the tree with a zero state timer.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System;

namespace TalreLin.BigNumbers.Core.Models.Apples
{
	public class AppleModel : ModelBase 
	{
		public AppleModel ()
		{
			m_ModelName = Model.Apple;
			FindModel(GetModelPath ());
		}

		public override Color GetColor ()
		{
			return new Color (1.0F, 0.3F, 0.3F);
		}

		public override Color GetColorLight ()
		{
			return new Color (1.0F, 0.5F, 0.5F);
		}

		public override string GetModelPath ()
		{
			return "TypeModel/Apple";
		}


		public override ItemBase CreateItem (GameObject _Parent, Vector3 Pos, int _Column, ItemBase.ModelType _ModelType)
		{
			// The casts below assume the base returns an AppleItem for this model's prefab.
			ItemBase ibRet = base.CreateItem (_Parent, Pos, _Column, _ModelType);

			(ibRet as AppleItem).m_State = AppleItem.State.OnTree;
			(ibRet as AppleItem).m_StateLength = new System.TimeSpan (0);

			return ibRet;
		}
	}
}
