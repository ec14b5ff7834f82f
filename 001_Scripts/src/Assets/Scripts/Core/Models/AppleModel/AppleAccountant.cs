using UnityEngine;

using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Apples
{
	/// <summary>
	/// Shows a paid deal bubble costing m_CostNb of m_CostModel. Paying debits the counter and
	/// starts the accountant wizard.
	/// </summary>
	public class AppleAccountant : GeneratorBase 
	{
		bool m_MustCreateBubble = true;
		MarketBubble m_Bubble;
		float m_DelayTime = 15;
		float m_LastTime;
		bool m_ShowBubble; // en general on a un peu de temps de traine pour laisser le joueur cliquer sur la bubble apres qu'on lui donne l'appat
		bool m_BubbleIsActiv;
		float m_DelayTimeShow = 1.5f; // delai de grâce aprés activation des bubbles pour laisser le joueur cliquer dessus
		int m_CostNb = 5;
		Model m_CostModel = Model.Apple;

		bool m_HasEnoughMoney;
		bool m_AccountantSoundDone;

		public override void ManualUpdate ()
		{
			if (!ScTreasure.Inst.m_GameIsStarted) {
				return;
			}
			if (m_Bubble == null) {
				CreateBubbles ();
			}
			base.ManualUpdate ();

			if (m_Bubble != null) {
				if (!m_AccountantSoundDone) {
					SoundMgr.PlaySoundOnCam ("Sound/AccountantAppear", 0.4f);
					m_AccountantSoundDone = true;
				}

				m_BubbleIsActiv = false;
				// The bubble is usable only after m_DelayTime seconds since the last deal, and
				// only while something is waiting either on the generators or in the packer.
				if (Time.time > m_LastTime + m_DelayTime && AppleStage.Inst.generatorManager.CountProductionToCollect () + AppleToolManager.Inst.m_Packer.GetLItem ().Count > 0) {
					m_BubbleIsActiv = true;
				}
				// After a deal, the bubble stays visible for m_DelayTimeShow seconds even though
				// it is inactive.
				m_ShowBubble = m_BubbleIsActiv || Time.time < m_LastTime + m_DelayTimeShow;
				m_Bubble.gameObject.SetActive (m_ShowBubble);

				m_HasEnoughMoney = BkCounterMgr.Inst.GetNbItem (m_CostModel) >= m_CostNb;
				m_Bubble.SetDealPossible (m_HasEnoughMoney);
			}
		}

		void DestroyBubbles ()
		{
			if (m_Bubble != null) {
				Destroy (m_Bubble.gameObject);
				m_Bubble = null;
			}
		}

		bool CreateBubbles ()
		{
			// Created only once the generator is opened and the basket is neither open nor asked
			// to open. Otherwise ManualUpdate retries every frame.
			if (m_Logic.m_State == GeneratorBase.State.Opened && m_Bubble == null && !BkBasket.Inst.IsOpenOrAskedToOpen()) {
				m_Bubble = MarketBubbleManager.Inst.CreateBubbleIntIcon (m_CostNb, m_CostModel, StartActionAccountant);
				m_Bubble.transform.parent = transform;
				m_Bubble.transform.localPosition = new Vector3 (1.4f, 4.5f, -1.0f);
				return true;
			}
			return false;
		}

		public override void Child_OnTouchUp (string TouchedObjectName) {
			base.Child_OnTouchUp (TouchedObjectName);
			// A touch on the opened body counts only with an active bubble and enough money.
			if (TouchedObjectName.Contains ("Opened") && m_Bubble != null && m_BubbleIsActiv && m_HasEnoughMoney) {
				StartActionAccountant ();
			}
		}

		void StartActionAccountant ()
		{
			// Prevents a second deal while the basket is opening.
			if (BkBasket.Inst.IsOpenOrAskedToOpen()) {
				return;
			}
			BkBasket.Inst.AskToOpen();

			// debitage de l'appat: recupere le model de l'item souhaite, si il existe deja la on prend le meme compteur, renvoi la zone de cliquage centree sur le ref data
			BkCounter bkCounter = BkCounterMgr.Inst.GetCounter (m_CostModel);

			// The counter is debited at once. The pay action below only animates the payment,
			// starting from the bubble.
			bkCounter.AddNb (-m_CostNb);

			ActionBase debitCounter = bkCounter.CreateActionPay (m_CostNb, m_Bubble.gameObject);
			MActionManager.Add (debitCounter);

			ActionAccountantWizard actAcWizard = new ActionAccountantWizard (AppleToolManager.Inst.m_Packer, AppleStage.Inst.generatorManager);
			MActionManager.Add (actAcWizard);

			// Restarts the m_DelayTime cooldown and the m_DelayTimeShow visibility window.
			m_LastTime = Time.time;

			SoundMgr.PlaySoundOnCam ("Sound/AccountantEffect", 0.4f);
		}
	}
}
