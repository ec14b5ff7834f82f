/*
 * Extends the base stage entry by making the Stone counter visible whenever a generator is still
 * available to buy.
 */
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models;

namespace TalreLin.BigNumbers.Core.Progression
{
    public class MarketGeneratorManager : GeneratorManager
    {
        public override void EnterStage()
        {
            base.EnterStage();
            if (ThereIsAGeneratorToBuy())
            {
                BkCounterMgr.Inst.SetCounterVisible(TalreLin.BigNumbers.Core.Models.Model.Stone, true);
            }
        }
    }
}
