/*
 * Market deal sold by the House dealer. The constructor fills the inherited cost fields and sets
 * m_Dealer to Dealer.House, and it also stores the house element to build, its building duration,
 * and a minimum and maximum candy count exactly as given.
 */
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Sound;


using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.BigNumbers.Core.House
{
    [System.Serializable]
    public class HouseElementDeal : MarketDeal
    {
        public float m_BuildingDuration;
        public HouseElementName m_HouseElementName;

        public int m_MinCandies;
        public int m_MaxCandies;

        public HouseElementDeal(Model modelNameCost, int cost, HouseElementName houseElementName, float buildingDuration, int minCandies, int maxCandies)
        {
            m_ModelNameCost = modelNameCost;
            m_Cost = cost;
            m_HouseElementName = houseElementName;
            m_BuildingDuration = buildingDuration;
            m_Dealer = Dealer.House;
            m_MinCandies = minCandies;
            m_MaxCandies = maxCandies;
        }
    }
}
