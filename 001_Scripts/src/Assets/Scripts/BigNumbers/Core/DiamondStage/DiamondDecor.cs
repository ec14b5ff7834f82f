/*
 * Forwards three calls to the diamond stage found through ScTreasure.Inst. A begin/end pair sets
 * its animating flag, and a third call shows its end panel.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Diamonds
{
  public class DiamondDecor : MonoBehaviour
  {
    public void BeginAubergineGoToChest()
    {
      ScTreasure.Inst.GetStage<DiamondStage>().SetAnimating(true);
    }

    public void EndAubergineGoToChest()
    {
      ScTreasure.Inst.GetStage<DiamondStage>().SetAnimating(false);
    }

    public void ActivateTheEndPanel()
    {
      ScTreasure.Inst.GetStage<DiamondStage>().ShowEnd(true);
    }
  }
}
