/*
 * Model for FoodA: the constructor sets its model name and passes the "TypeModel/FoodA" path to
 * FindModel; its color is a fixed reddish tint.
 */
using UnityEngine;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Foods
{
	public class FoodAModel : ModelBase
	{
        public FoodAModel()
        {
            m_ModelName = Model.FoodA;
            FindModel(GetModelPath());
        }

        public override Color GetColor()
        {
            return new Color(0.9f, 0.3f, 0.3f);
        }

        public override string GetModelPath()
		{
			return "TypeModel/FoodA";
		}
	}
}
