/*
 * Ties diamond deals to the diamond progression: validating a deal does nothing here, and only a
 * validated and closed deal calls DealAgreed on ScTreasure's DiamondProgressionManager.
 */
using System;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Progression.Deal {

	public class DiamondDealManager : MarketDealManager {
		public DiamondDealManager(Action dealValidated) : base(dealValidated) {
		}

		public override void DealHasBeenValidated(MarketDeal _Deal) {
		}

		public override void DealHasBeenValidatedAndClosed(MarketDeal _Deal) {
			ScTreasure.Inst.DiamondProgressionManager.DealAgreed();
		}
	}
}
