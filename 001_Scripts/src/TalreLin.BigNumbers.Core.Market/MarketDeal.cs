/*
 * A plain serializable record of one trade: a cost amount and model, a gain amount and model,
 * their bubble icons, the dealer kind, the manager that created it, and the dealer's scene
 * positions.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Models;

namespace TalreLin.BigNumbers.Core.Market
{
    [Serializable]
    public class MarketDeal
    {
        public enum Dealer
        {
            Apple,
            Fish,
            Gold,
            Bees,
            Diam,
            Food,
            Alea,
            Casino,
            House,
            None
        }

        public int m_Cost;
        public Model m_ModelNameCost;
        public MarketBubbleManager.IconEnum m_IconCost;

        public int m_Gain;
        public Model m_ModelNameGain;
        public MarketBubbleManager.IconEnum m_IconGain;

        public Dealer m_Dealer;

        public MarketDealManager dealManager;

        public Transform m_DealerGainPosition;
        public Transform m_DealerCostPosition;
        public Transform m_DealerPosition;
        /// <summary>
        /// Every deal starts with its own empty list.
        /// </summary>
        public List<ItemBase> m_SubstractedItems = new List<ItemBase>();
    }
}
