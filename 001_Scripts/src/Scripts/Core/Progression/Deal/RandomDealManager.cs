/*
 * Produces two randomly sized food-for-Coin offers under the Alea dealer, both using one food type
 * chosen at random among FoodA, FoodB and FoodC. CreateDeals and NextDeal reroll everything
 * through CreateRandomDeal, and ShowCounters reveals the apple, fish and bee counters.
 */
using System;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Progression.Deal {

	public class RandomDealManager : MarketDealManager {
		public RandomDealManager(Action dealValidated) : base(dealValidated) {
		}

		public override void ShowCounters() {
			BkCounterMgr.Inst.SetCounterVisible(Model.Apple, true);
			BkCounterMgr.Inst.SetCounterVisible(Model.Fish, true);
			BkCounterMgr.Inst.SetCounterVisible(Model.Bees, true);
		}

		public override int GetNbDealSimultaneous() {
			return 2;
		}

		public override MarketDeal GetCurrentDeal(int _which) {
			return deals[_which];
		}

		public override void NextDeal() {
			CreateRandomDeal();
		}

		public override void CreateDeals() {
			CreateRandomDeal();
		}

		private void CreateRandomDeal() {
			// Range(0, 3) gives 0, 1 or 2, so one of the three cases always runs and both slots
			// are filled.
			int Typegain = UnityEngine.Random.Range(0, 3);
			int gain = 3; // 3 shells per item in general

			switch (Typegain) {
				case 0:
					// Each Range call is rolled separately: the food amount is 1 or 2 and the Coin
					// side is 3 times 1 to 8, so 3 to 24. For example, rolls of 2 and 5 give 2
					// food for 15 Coin.
					deals[0] = CreateDeal(MarketDeal.Dealer.Alea, UnityEngine.Random.Range(1, 3), Model.FoodA, gain * UnityEngine.Random.Range(1, 9), Model.Coin);
					deals[1] = CreateDeal(MarketDeal.Dealer.Alea, UnityEngine.Random.Range(1, 3), Model.FoodA, gain * UnityEngine.Random.Range(1, 9), Model.Coin);
					break;
				case 1:
					deals[0] = CreateDeal(MarketDeal.Dealer.Alea, UnityEngine.Random.Range(1, 3), Model.FoodB, gain * UnityEngine.Random.Range(1, 9), Model.Coin);
					deals[1] = CreateDeal(MarketDeal.Dealer.Alea, UnityEngine.Random.Range(1, 3), Model.FoodB, gain * UnityEngine.Random.Range(1, 9), Model.Coin);
					break;
				case 2:
					deals[0] = CreateDeal(MarketDeal.Dealer.Alea, UnityEngine.Random.Range(1, 3), Model.FoodC, gain * UnityEngine.Random.Range(1, 9), Model.Coin);
					deals[1] = CreateDeal(MarketDeal.Dealer.Alea, UnityEngine.Random.Range(1, 3), Model.FoodC, gain * UnityEngine.Random.Range(1, 9), Model.Coin);
					break;
			}
		}

		readonly MarketDeal[] deals = new MarketDeal[2];
	}
}
