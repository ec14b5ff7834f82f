/*
 * Supplies the fish dealer's three fixed coin offers, two paid in fish and one in bees, each
 * tagged with the Fish dealer and linked back to this manager. NextDeal just reruns CreateDeals,
 * so the same offers return, and ShowCounters reveals the coin, fish and bee counters.
 */
using System;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Progression.Deal {

	public class FishDealManager : MarketDealManager {
		public FishDealManager(Action dealValidated) : base(dealValidated) {
		}

		public override void ShowCounters() {
			BkCounterMgr.Inst.SetCounterVisible(Model.Coin, true);
			BkCounterMgr.Inst.SetCounterVisible(Model.Fish, true);
			BkCounterMgr.Inst.SetCounterVisible(Model.Bees, true);
		}

		public override int GetNbDealSimultaneous() {
			return 3;
		}

		/// <summary>
		/// Valid indices are 0 to 2; the slots stay null until CreateDeals runs.
		/// </summary>
		public override MarketDeal GetCurrentDeal(int _which) {
			return deals[_which];
		}

		public override void NextDeal() {
			// NewDeal
			CreateDeals();
		}

		private MarketDeal CreateFishToCoin(int _NbFish, int _NbCoin) {
			MarketDeal deal = new MarketDeal() {
				m_Cost = _NbFish,
				m_ModelNameCost = Model.Fish,
				m_Gain = _NbCoin,
				m_ModelNameGain = Model.Coin,
				m_Dealer = MarketDeal.Dealer.Fish,
				dealManager = this
			};
			return deal;
		}

		private MarketDeal CreateBeeToCoin(int _NbBee, int _NbCoin) {
			MarketDeal deal = new MarketDeal() {
				m_Cost = _NbBee,
				m_ModelNameCost = Model.Bees,
				m_Gain = _NbCoin,
				m_ModelNameGain = Model.Coin,
				m_Dealer = MarketDeal.Dealer.Fish,
				dealManager = this
			};
			return deal;
		}

		public override void CreateDeals() {
			deals[0] = CreateFishToCoin(5, 1);
			// The larger fish offer has the better rate: 10 fish for 3 coins is about 3.3 fish per
			// coin, against 5 fish per coin for the first offer.
			deals[1] = CreateFishToCoin(10, 3);
			deals[2] = CreateBeeToCoin(30, 1);
		}

		readonly MarketDeal [] deals = new MarketDeal[3];
	}
}
