/*
 * Two tutorials that add game-state conditions to the single-target click check. The first may
 * launch on the map stage once the player can afford the diamond stage's current deal and diamond
 * progression level is still below 1. The second may launch on the apple stage when the player
 * holds at least twice the deal cost, level is below 1 and Achieved is below 2. Both return false
 * before the game has started and also need the base check to pass.
 */
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Models.Apples;

public class TutoClickCavern : TutoClicPosition
{
    public override bool IsLaunchable()
    {
        // Pas de tuto ailleurs que dans le jeu
        if (ScTreasure.Inst.m_GameIsStarted == false)
        {
            return false;
        }

        MarketDeal l_Deal = ScTreasure.Inst.GetStage<DiamondStage>().GetDeal();
        // Compares the basket count of the item named by the deal's cost model against the cost.
        // For example, a cost of 5 passes with 5 items held.
        bool l_HasEnoughItem = BkCounterMgr.Inst.GetNbItem(l_Deal.m_ModelNameCost) >= l_Deal.m_Cost;
        bool l_IsOnMap = ScTreasure.Inst.GetStage<MapStage>().gameObject.activeInHierarchy;
        bool l_IsFirstTimeVisitDiamonLevel0 = ScTreasure.Inst.DiamondProgressionManager.Level < 1;


        return (base.IsLaunchable()
             && l_HasEnoughItem
             && l_IsOnMap
             && l_IsFirstTimeVisitDiamonLevel0
             );

    }
}

public class TutoClick_InForestAndEnoughForDiamond : TutoClicPosition
{
    public override bool IsLaunchable()
    {
        if(ScTreasure.Inst!=null && ScTreasure.Inst.m_GameIsStarted == false)
            return false;

        MarketDeal l_Deal = ScTreasure.Inst.GetStage<DiamondStage>().GetDeal();
        // Uses twice the cost, so a deal costing 5 needs at least 10 items.
        bool l_HasEnoughItem = BkCounterMgr.Inst.GetNbItem(l_Deal.m_ModelNameCost) >= l_Deal.m_Cost * 2;
        bool l_IsInForest = ScTreasure.Inst.GetStage<AppleStage>().gameObject.activeInHierarchy;

        bool l_IsFirstTimeVisitDiamonLevel0 = ScTreasure.Inst.DiamondProgressionManager.Level < 1;
        bool l_HasVisitedDiamondLessThanTwoTime = ScTreasure.Inst.DiamondProgressionManager.Achieved < 2;



        return (base.IsLaunchable()
            && l_HasEnoughItem
            && l_IsInForest
            && l_IsFirstTimeVisitDiamonLevel0
            && l_HasVisitedDiamondLessThanTwoTime
            );

    }
}
