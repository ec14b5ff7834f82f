/*
 * Model for FoodC: the constructor sets its model name and passes the "TypeModel/FoodC" path to
 * FindModel; its color is a fixed reddish tint.
 */
using UnityEngine;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Foods
{
	public class FoodCModel : ModelBase
	{
        public FoodCModel()
        {
            m_ModelName = Model.FoodC;
            FindModel(GetModelPath());
        }

        public override Color GetColor()
        {
            return new Color(0.9f, 0.3f, 0.3f);
        }

        public override string GetModelPath()
		{
			return "TypeModel/FoodC";
		}
	}
}
