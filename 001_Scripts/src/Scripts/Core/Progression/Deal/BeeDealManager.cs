/*
 * Builds the bee dealer's three offers: one fixed FoodC-to-Gold pairing and two Candy-to-Gold
 * pairings whose amounts are rolled again on every CreateDeals or NextDeal call. Both entry points
 * share CreateNextDeal, and ShowCounters reveals the FoodC, Candy and Gold counters.
 */
using System;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Progression.Deal {

	public class BeeDealManager : MarketDealManager {
		public BeeDealManager(Action dealValidated) : base(dealValidated) {
		}

		public override void ShowCounters() {
			BkCounterMgr.Inst.SetCounterVisible(Model.FoodC, true);
			BkCounterMgr.Inst.SetCounterVisible(Model.Candy, true);
			BkCounterMgr.Inst.SetCounterVisible(Model.Gold, true);
		}

		public override int GetNbDealSimultaneous() {
			return deals.Length;
		}

		public override MarketDeal GetCurrentDeal(int _which) {
			return deals[_which];
		}

		public override void NextDeal() {
			CreateNextDeal();
		}

		public override void CreateDeals() {
			CreateNextDeal();
		}

		private void CreateNextDeal() {
			// Integer Random.Range excludes its upper bound, so NbCandy is 3 to 7 and the second
			// multiplier is 3 to 6; with 4 candies the first offer pairs 20 Gold and the second 12
			// to 24 Gold.
			int NbCandy = UnityEngine.Random.Range(3, 8);
			// Create first deal
			int NbGold1 = NbCandy * 5; // x5 so that we can use all gold to buy candies
			// Create second deal
			int NbGold2 = NbCandy * UnityEngine.Random.Range(3, 7);

			deals[0] = CreateDeal(MarketDeal.Dealer.Bees, 2, Model.FoodC, 1, Model.Gold);
			deals[1] = CreateDeal(MarketDeal.Dealer.Bees, NbCandy, Model.Candy, NbGold1, Model.Gold);
			deals[2] = CreateDeal(MarketDeal.Dealer.Bees, NbCandy, Model.Candy, NbGold2, Model.Gold);
		}

		readonly MarketDeal[] deals = new MarketDeal[3];
	}
}
