/*
 * Defines the purchase of the house itself as a market deal paid to the House dealer. It costs
 * m_Cost of one model, gains nothing, and also holds the level needed to unlock it and the build
 * time in seconds.
 */
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Market;

namespace TalreLin.BigNumbers.Core.House
{
    [System.Serializable]
    public class HouseDeal : MarketDeal
    {
        public int m_BuildingDuration;

        public int m_ConstellationsRequired;

        public HouseDeal(Model modelNameCost, int cost, int constellationsRequired, int buildingDuration)
        {
            m_Dealer = Dealer.House;

            m_Cost = cost;
            m_ModelNameCost = modelNameCost;
            m_Gain = 0;
            m_ModelNameGain = Model.MaxModel;

            m_ConstellationsRequired = constellationsRequired;
            m_BuildingDuration = buildingDuration;
        }
    }
}
