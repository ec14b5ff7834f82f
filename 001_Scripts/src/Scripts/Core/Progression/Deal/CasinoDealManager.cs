/*
 * Gives the casino dealer a single Gold-only offer that pairs 1 Gold with 4 Gold, and reveals only
 * the Gold counter.
 */
using System;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;

namespace TalreLin.BigNumbers.Core.Progression.Deal {

	public class CasinoDealManager : MarketDealManager {
		public CasinoDealManager(Action dealValidated) : base(dealValidated) {
		}

		public override void ShowCounters() {
			BkCounterMgr.Inst.SetCounterVisible(Model.Gold, true);
		}

		public override void CreateDeals() {
			// Each call adds another deal rather than replacing one.
			kj.Add(CreateDeal(MarketDeal.Dealer.Casino, 1, Model.Gold, 4, Model.Gold));
		}
	}
}
