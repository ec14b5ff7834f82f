/*
 * A lazily created static registry of live market shops that add themselves in Start and remove
 * themselves in OnDestroy. Each lookup returns the first registered shop matching a stage or a
 * dealer.
 */
using System.Collections.Generic;

namespace TalreLin.BigNumbers.Core.Market
{
    public class MarketShopManager
    {
        private static MarketShopManager instance;
        public static MarketShopManager Instance
        {
            get
            {
                // Created on first access and kept for the rest of the run.
                instance = instance ?? new MarketShopManager();
                return instance;
            }
        }

        private readonly List<MarketShop> shops = new();

        public void RegisterShop(MarketShop shop)
        {
            shops.Add(shop);
        }

        public void UnregisterShop(MarketShop shop)
        {
            shops.Remove(shop);
        }

        public MarketShop GetShop(ScTreasure.StageChoice stage)
        {
            // List.Find returns null when nothing matches; with duplicates, the earliest
            // registered shop wins.
            return shops.Find(s => s.m_StageChoice == stage);
        }

        public MarketShop GetShop(MarketDeal.Dealer dealer)
        {
            return shops.Find(s => s.m_Dealer == dealer);
        }
    }
}
