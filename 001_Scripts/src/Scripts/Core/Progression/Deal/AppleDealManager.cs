/*
 * Supplies the apple dealer's three fixed trades: two apple-for-coin offers and one stone-for-coin
 * offer, each tagged with the Apple dealer and linked back to this manager. NextDeal simply reruns
 * CreateDeals, so the same offers come back every time, and ShowCounters reveals the apple and
 * stone counters.
 */
using System;

using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;

namespace TalreLin.BigNumbers.Core.Progression.Deal {

	public class AppleDealManager : MarketDealManager {
		public AppleDealManager(Action dealValidated) : base(dealValidated) {
		}

		public override void ShowCounters() {
			BkCounterMgr.Inst.SetCounterVisible(Model.Apple, true);
			BkCounterMgr.Inst.SetCounterVisible(Model.Stone, true);
		}

		public override int GetNbDealSimultaneous() {
			return 3;
		}

		/// <summary>
		/// _which must be 0 to 2; each slot stays null until CreateDeals has run.
		/// </summary>
		public override MarketDeal GetCurrentDeal(int _which) {
			return deals[_which];
		}

		public override void NextDeal() {
			// NewDeal
			CreateDeals();
		}

		private MarketDeal CreateAppleToCoin(int _NbApple, int _NbCoin) {
			MarketDeal deal = new MarketDeal() {
				m_Cost = _NbApple,
				m_ModelNameCost = Model.Apple,
				m_Gain = _NbCoin,
				m_ModelNameGain = Model.Coin,
				m_Dealer = MarketDeal.Dealer.Apple,
				dealManager = this
			};
			return deal;
		}
		private MarketDeal CreateStoneToCoin(int _NbStone, int _NbCoin) {
			MarketDeal deal = new MarketDeal() {
				m_Cost = _NbStone,
				m_ModelNameCost = Model.Stone,
				m_Gain = _NbCoin,
				m_ModelNameGain = Model.Coin,
				m_Dealer = MarketDeal.Dealer.Apple,
				dealManager = this
			};
			return deal;
		}

		public override void CreateDeals() {
			// Both apple offers pay the same rate of 50 apples per coin, since 100 apples gives 2.
			deals[0] = CreateAppleToCoin(50, 1);
			deals[1] = CreateAppleToCoin(100, 2);
			deals[2] = CreateStoneToCoin(50, 1);
		}

		readonly MarketDeal[] deals = new MarketDeal[3];
	}
}
