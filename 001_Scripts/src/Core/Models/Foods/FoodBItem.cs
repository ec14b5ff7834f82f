/*
 * Item type that reports its model as FoodB.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Foods
{
	public class FoodBItem : ItemBase
	{

		public override Model GetModelName ()
		{
			return Model.FoodB;
		}

	}

}
