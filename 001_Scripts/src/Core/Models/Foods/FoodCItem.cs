/*
 * Item type that reports its model as FoodC.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Foods
{
	public class FoodCItem : ItemBase
	{

		public override Model GetModelName ()
		{
			return Model.FoodC;
		}

	}

}
