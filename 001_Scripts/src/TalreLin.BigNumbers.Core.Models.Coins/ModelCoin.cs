/*
 * Model definition for coins. It sets the model name and loads its template from "TypeModel/Coin".
 * It then sets an attraction delay of 0.01 and a distance threshold of 0.5, and supplies a yellow
 * main colour and an orange background colour.
 */
using UnityEngine;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Core.Animation;

namespace TalreLin.BigNumbers.Core.Models.Coins
{
    public class ModelCoin : ModelBase
    {
        public ModelCoin()
        {
            m_ModelName = Model.Coin;
            FindModel(GetModelPath());
            m_AttractionDelay = 0.01f;
            m_AttractionDistThreshold = 0.5f; 
        }

        public override Color GetColor()
        {
            return new Color(1f, 0.8235294f, 0f);
        }

        public override Color GetColorBackground()
        {
            return new Color(1f, 0.39215687f, 0f);
        }

        public override string GetModelPath()
        {
            return "TypeModel/Coin";
        }
    }
}
