/*
 * Offers four Gold-for-Coin trades under the Alea dealer, in lots of 10 and 50 Gold. Each lot
 * appears once at the fixed standardPrice per Gold and once at a rolled price, and CreateDeals and
 * NextDeal both reroll all four.
 */
using System;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Progression.Deal {

	public class GoldDealManager : MarketDealManager {
		public GoldDealManager(Action dealValidated) : base(dealValidated) {
		}

		public override void ShowCounters() {
			BkCounterMgr.Inst.SetCounterVisible(Model.Gold, true);
		}

		public override int GetNbDealSimultaneous() {
			return deals.Length;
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
			deals[0] = CreateDeal(MarketDeal.Dealer.Alea, 10, Model.Gold, 10 * standardPrice, Model.Coin);
			// Range(0, 11) gives 0 to 10, so with the default values the rolled price is 25 to 35
			// per Gold: 250 to 350 Coin here, against 300 for the fixed lot.
			deals[1] = CreateDeal(MarketDeal.Dealer.Alea, 10, Model.Gold, 10 * (worstPrice + UnityEngine.Random.Range(0, 11)), Model.Coin);
			deals[2] = CreateDeal(MarketDeal.Dealer.Alea, 50, Model.Gold, 50 * standardPrice, Model.Coin);
			deals[3] = CreateDeal(MarketDeal.Dealer.Alea, 50, Model.Gold, 50 * (worstPrice + UnityEngine.Random.Range(0, 11)), Model.Coin);
		}

		public static int standardPrice = 30;
		/// <summary>
		/// This is computed once when the class initialises, so later changes to standardPrice
		/// leave worstPrice at its old value.
		/// </summary>
		public static int worstPrice = standardPrice - 5;
		readonly MarketDeal[] deals = new MarketDeal[4];
	}
}
