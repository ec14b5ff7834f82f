/*
 * Static registry that holds one ModelBase per Model value, plus the two scene containers for
 * created levels and items. Create must run before GetModel. Models must be added in the same
 * order as the Model enum values, because GetModel uses the enum's integer value as the list
 * index.
 */
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Core.Models.Bees;
using TalreLin.BigNumbers.Core.Models.Candies;
using TalreLin.BigNumbers.Core.Models.Coins;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.Models.Fishes;
using TalreLin.BigNumbers.Core.Models.Foods;
using TalreLin.BigNumbers.Core.Models.Gold;
using TalreLin.BigNumbers.Core.Models.Stones;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models
{
    public class ModelBank
    {
        private static readonly List<ModelBase> models = new List<ModelBase>();

        //-----------------------------------------------------------------------//
        public static GameObject m_CreatedLevelDir;
        public static GameObject m_CreatedItemDir;

        //-----------------------------------------------------------------------//
        public static void Create()
        {
            // GameObject.Find returns null if the path is missing or the object is inactive.
            m_CreatedLevelDir = GameObject.Find("Basket/Created/Level");
            m_CreatedItemDir = GameObject.Find("Basket/Created/Item");

            models.Add(new ModelCoin());
            models.Add(new AppleModel());
            models.Add(new FishModel());
            models.Add(new StModelStone());
            models.Add(new GoldModel());
            models.Add(new BeeModel());
            models.Add(new FoodAModel());
            models.Add(new FoodBModel());
            models.Add(new FoodCModel());
            models.Add(new CandyModel());
            models.Add(new DiamondModel());
 
            // The loop runs up to Model.Max, so registering fewer models than that throws when
            // models[i] is read. Calling Create twice appends a second set, and lookups keep
            // returning the first.
            for (int i = 0; i < (int) Model.Max; i++)
            {
                if (GetModel((Model) i) != models[i])
                {
                    Debug.Log("Couille dans le potage, ordre dess Models faux");
                }
            }
        }

        //-----------------------------------------------------------------------//
        public static ModelBase GetModel(Model _Name)
        {
            return models[(int) _Name];
        }
    }
}
