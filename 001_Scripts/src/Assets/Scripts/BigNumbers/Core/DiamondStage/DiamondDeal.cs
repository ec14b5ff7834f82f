/*
 * Builds a market deal sold by the diamond dealer. It stores the cost amount and the model paid
 * in, picks the cost icon from that model, and fixes the gain at zero, with only the gain icon
 * supplied by the caller.
 */
using System;
using TalreLin.BigNumbers.Core.Market;

namespace TalreLin.BigNumbers.Core.Models.Diamonds
{
  [Serializable]
  public class DiamondDeal : MarketDeal
  {
    public DiamondDeal(int cost, Model modelCost, MarketBubbleManager.IconEnum iconGain)
    {
      m_Dealer = Dealer.Diam;
      m_Cost = cost;
      m_ModelNameCost = modelCost;
      // Nine models map to the icon of the same name. Any other model, Diamond included, leaves
      // m_IconCost at whatever value it already held.
      switch (modelCost)
      {
        case Model.Apple:
          m_IconCost = MarketBubbleManager.IconEnum.Apple;
          break;
        case Model.Bees:
          m_IconCost = MarketBubbleManager.IconEnum.Bee;
          break;
        case Model.Coin:
          m_IconCost = MarketBubbleManager.IconEnum.Coin;
          break;
        case Model.Fish:
          m_IconCost = MarketBubbleManager.IconEnum.Fish;
          break;
        case Model.FoodA:
          m_IconCost = MarketBubbleManager.IconEnum.FoodA;
          break;
        case Model.FoodB:
          m_IconCost = MarketBubbleManager.IconEnum.FoodB;
          break;
        case Model.FoodC:
          m_IconCost = MarketBubbleManager.IconEnum.FoodC;
          break;
        case Model.Gold:
          m_IconCost = MarketBubbleManager.IconEnum.Gold;
          break;
        case Model.Stone:
          m_IconCost = MarketBubbleManager.IconEnum.Stone;
          break;
      }
      m_Gain = 0;
      m_IconGain = iconGain;
    }
  }
}
