/*
 * Model definition for bees. It sets the model name, loads its template from the path returned by
 * GetModelPath, and supplies a yellow display colour.
 */
using UnityEngine;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Utilities;

namespace TalreLin.BigNumbers.Core.Models.Bees
{
    public class BeeModel : ModelBase
    {
        public BeeModel()
        {
            m_ModelName = Model.Bees;
            FindModel(GetModelPath());
        }

        public override Color GetColor()
        {
            return new Color(1f, 0.8235294f, 0f);
        }

        public override string GetModelPath()
        {
            return "TypeModel/Bees";
        }
    }
}
