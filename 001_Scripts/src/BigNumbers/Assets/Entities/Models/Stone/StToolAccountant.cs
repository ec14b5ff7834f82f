/*
 * A generator that offers a paid action through a market bubble, once the game has started. The
 * deal costs m_CostNb items of m_CostModel, one fish. ManualUpdate creates the bubble lazily,
 * shows it on a 15-second cooldown after each purchase, and marks whether the player can afford
 * it. Paying deducts the cost from the counter and queues a pay animation and an
 * ActionStoneAccountantWizz on the current mini scene's generators.
 */
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Sound;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Stones
{

    public class StToolAccountant : GeneratorBase
    {

        MarketBubble m_Bubble;

        bool m_MustCreateBubble = true;
        /// <summary>
        /// Time of the last purchase. It starts at 0, so the bubble only becomes active once
        /// Time.time passes 15.
        /// </summary>
        float m_LastTime = 0;
        float m_DelayTime = 15;
        float m_DelayTimeShow = 1.5f;
        bool m_ShowBubble = false;
        bool m_BubbleIsActiv = false;
        bool m_HasEnoughMoney = false;
        bool m_AccountantSoundDone = false;
        int m_CostNb = 1;
        Model m_CostModel = Model.Fish;

        public override void ManualUpdate()
        {
            // Nothing runs, base update included, before the game has started.
            if (!ScTreasure.Inst.m_GameIsStarted)
            {
                return;

            }


            if (m_Bubble == null)
            {
                CreateBubbles();
            }


            base.ManualUpdate();



            if (m_Bubble != null)
            {
                if (!m_AccountantSoundDone)
                {

                    SoundMgr.PlaySoundOnCam("Sound/AccountantAppear", 0.4f, false, 0);
                    m_AccountantSoundDone = true;
                }
                m_BubbleIsActiv = false;

                // Active means usable: only after 15 s since the last purchase.
                if (Time.time > m_LastTime + m_DelayTime)
                {
                    m_BubbleIsActiv = true;
                }

                // The bubble stays visible for 1.5 s after a purchase while the pay animation
                // leaves it, then hides until the cooldown ends.
                m_ShowBubble = m_BubbleIsActiv || Time.time < m_LastTime + m_DelayTimeShow;
                m_Bubble.gameObject.SetActive(m_ShowBubble);

                // Re-checked every frame so the bubble reflects the current counter.
                m_HasEnoughMoney = BkCounterMgr.Inst.GetNbItem(m_CostModel) >= m_CostNb;
                m_Bubble.SetDealPossible(m_HasEnoughMoney);
            }
        }

        /// <summary>
        /// Clearing m_Bubble lets the next ManualUpdate build a fresh bubble through CreateBubbles.
        /// </summary>
        void DestroyBubbles()
        {
            if (m_Bubble != null)
            {
                Destroy(m_Bubble.gameObject);
                m_Bubble = null;
            }
        }

        bool CreateBubbles()
        {
            // A bubble is only made while the generator is Opened and the basket is neither open
            // nor about to open; otherwise ManualUpdate retries next frame.
            if (m_Logic.m_State == State.Opened && m_Bubble == null && (BkBasket.Inst.IsOpenOrAskedToOpen() == false))
            {
                // The bubble is given StartActionAccountant as its callback, then attached 1.4
                // right and 4.5 up from the generator.
                m_Bubble = MarketBubbleManager.Inst.CreateBubbleIntIcon(m_CostNb, m_CostModel, StartActionAccountant, null);
                
                m_Bubble.transform.parent = this.transform;
                m_Bubble.transform.localPosition =
                    new Vector3(1.4f, 4.5f, -1.0f);
                return true;
            }
            return false;
        }

        override public void Child_OnTouchUp(string TouchedObjectName)
        {
            base.Child_OnTouchUp(TouchedObjectName);

            // A touch only counts on a child whose name contains "Opened", and only when the
            // cooldown is over and the player can pay.
            if (TouchedObjectName.Contains("Opened"))
            {

                if (m_Bubble != null && m_BubbleIsActiv && m_HasEnoughMoney)
                {
                    StartActionAccountant();

                }

            }


        }

        private void StartActionAccountant()
        {
            // Refuses during a cloud transition or while the basket is open or about to open.
            if (Transition.IsPlayingCloudsTransition() || BkBasket.Inst.IsOpenOrAskedToOpen())
                return;

            BkBasket.Inst.AskToOpen();
            
            BkCounter _Counter = BkCounterMgr.Inst.GetCounter(m_CostModel);
            // The cost is removed from the counter at once; the pay action only animates it,
            // starting from the bubble.
            _Counter.AddNb(-m_CostNb);
            ActionBase _ActionPay = _Counter.CreateActionPay(m_CostNb,m_Bubble.gameObject);
            MActionManager.Add(_ActionPay);
            ActionStoneAccountantWizz _Action = new ActionStoneAccountantWizz(StToolMgr.Inst.m_Packer, StStage.Inst.GetCurrentMiniScene().m_LGenerator);
            MActionManager.Add(_Action);

            // Restarts the 15 s cooldown and the 1.5 s display window.
            m_LastTime = Time.time;

            SoundMgr.PlaySoundOnCam("Sound/AccountantEffect", 0.4f, false, 0);
        }
    }

}
