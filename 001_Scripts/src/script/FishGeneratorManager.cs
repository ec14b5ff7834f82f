/*
 * Lets this generator appear only when the coin counter holds at least two coins and the base
 * appearance test also passes.
 */
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models;

namespace TalreLin.BigNumbers.Core.Progression
{
    public class FishGeneratorManager : GeneratorManager
    {
        public override bool TestGeneratorApparition()
        {
            return BkCounterMgr.Inst.GetNbItem(Model.Coin) >= 2 && base.TestGeneratorApparition();
        }
    }
}
