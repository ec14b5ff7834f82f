/*
 * Item type that reports its model as FoodA.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Foods
{
    public class FoodAItem : ItemBase
    {

        public override Model GetModelName()
        {
            return Model.FoodA;
        }
    }
}
