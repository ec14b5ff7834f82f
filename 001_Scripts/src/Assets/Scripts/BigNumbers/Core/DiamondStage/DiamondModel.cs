/*
 * Describes the Diamond model. The constructor sets its name and loads it from the path
 * GetModelPath returns, and the colours are a yellow tone on black.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Diamonds
{
  public class DiamondModel : ModelBase
  {
    public DiamondModel()
    {
      m_ModelName = Model.Diamond;
      FindModel(GetModelPath());
    }

    public override Color GetColor()
    {
      return new Color(255 / 255f, 210 / 255f, 0 / 255f);
    }

    public override Color GetColorBackground()
    {
      return new Color(0 / 255f, 0 / 255f, 0 / 255f);
    }

    public override string GetModelPath()
    {
      return "TypeModel/Diamond";
    }
  }
}
