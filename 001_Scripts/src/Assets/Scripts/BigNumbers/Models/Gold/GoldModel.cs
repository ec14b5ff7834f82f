using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models.Gold;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Gold
{
    /// <summary>
    /// Gold model definition, giving its colours and its scene path.
    /// </summary>
    public class GoldModel : ModelBase 
    {
        private GoldDigRock[] m_ADecorRock;

        /// <summary>
        /// Constructor
        /// </summary>
        public GoldModel()
        {
            m_ModelName = Model.Gold;
            // The virtual GetModelPath called here resolves to this class's override, giving
            // "TypeModel/Gold".
            FindModel(GetModelPath());
        }

        /// <summary>
        /// Cost color defintion
        /// </summary>
        public override Color GetColor()
        {
            // 0.8235294 is 210/255.
            return new Color(1f, 0.8235294f, 0f); // FFD200
        }

        /// <summary>
        /// Cost color defintion
        /// </summary>
        public override Color GetColorBackground()
        {
            // 0.39215687 is 100/255.
            return new Color(1f, 0.39215687f, 0f); // FF6400
        }

        /// <summary>
        /// Return model path
        /// </summary>
        public override string GetModelPath()
        {
            return "TypeModel/Gold";
        }

        /// <summary>
        /// Find rock group
        /// </summary>
        private void FindModelRocks()
        {
            GameObject inGroupRocks = GameObject.Find("TypeModel/Gold/Rocks");
            m_ADecorRock = inGroupRocks.transform.GetComponentsInChildren<GoldDigRock>();
        }
    }
}
