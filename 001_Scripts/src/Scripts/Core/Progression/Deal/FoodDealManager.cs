/*
 * Fills the food dealer's three fixed offers, each pairing a raw resource with one food item: 100
 * Apple with FoodA, 30 Bees with FoodC and 5 Fish with FoodB. CreateDeals and NextDeal both run
 * CreateNextDeal, so every refresh rebuilds identical offers, and ShowCounters reveals the three
 * food counters.
 */
using System;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;

namespace TalreLin.BigNumbers.Core.Progression.Deal {

	public class FoodDealManager : MarketDealManager {
		public FoodDealManager(Action dealValidated) : base(dealValidated) {
		}

		public override void ShowCounters() {
			BkCounterMgr.Inst.SetCounterVisible(Model.FoodA, true);
			BkCounterMgr.Inst.SetCounterVisible(Model.FoodB, true);
			BkCounterMgr.Inst.SetCounterVisible(Model.FoodC, true);
		}

		public override int GetNbDealSimultaneous() {
			return 3;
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
			deals[0] = CreateDeal(MarketDeal.Dealer.Food, 100, Model.Apple, 1, Model.FoodA);
			deals[1] = CreateDeal(MarketDeal.Dealer.Food, 30, Model.Bees, 1, Model.FoodC);
			deals[2] = CreateDeal(MarketDeal.Dealer.Food, 5, Model.Fish, 1, Model.FoodB);
		}

		private MarketDeal[] deals = new MarketDeal[3];
	}
}
