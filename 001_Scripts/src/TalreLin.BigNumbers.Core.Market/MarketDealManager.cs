/*
 * A base for per-dealer deal lists. Subclasses fill kj, and the current position in it lives in
 * the nested Logic object, so GetCurrentDeal and NextDeal share that index. Validating a deal,
 * whether closed or not, advances the index and then calls the callback given to the constructor.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Models;

namespace TalreLin.BigNumbers.Core.Market
{
    public abstract class MarketDealManager
    {
        public readonly Logic logic = new Logic();

        private readonly Action onDealValidated;
        protected List<MarketDeal> kj = new List<MarketDeal>();

        protected MarketDealManager(Action dealValidated)
        {
            onDealValidated = dealValidated;
        }

        public virtual int GetNbDealSimultaneous()
        {
            return 1;
        }

        public virtual void CreateDeals()
        {
        }

        //Show All Counters;
        public virtual void ShowCounters()
        {
        }

        // return current deal.
        public virtual MarketDeal GetCurrentDeal(int _which)
        {
            // _which is ignored, so every slot gets the deal at the shared index, and the list
            // needs at least one deal.
            return kj[logic.m_CurrentDeal];
        }

        //GetNextDeal;
        public virtual void NextDeal()
        {
            logic.m_CurrentDeal++;
            // Advancing stops at the last deal, which then repeats: with 3 deals the index goes 0,
            // 1, 2, 2.
            if (logic.m_CurrentDeal >= kj.Count)
            {
                logic.m_CurrentDeal = kj.Count - 1;
            }
        }

        public virtual void DealHasBeenValidated(MarketDeal _Deal)
        {
            NextDeal();
            onDealValidated();
        }

        public virtual void DealHasBeenValidatedAndClosed(MarketDeal _Deal)
        {
            NextDeal();
            onDealValidated();
        }

        protected MarketDeal CreateDeal(MarketDeal.Dealer dealer, int input, Model inputModel, int output,
            Model outputModel)
        {
            // Only the amounts, models, dealer and the back-reference are set. Icons, positions
            // and the subtracted-items list keep their defaults.
            return new MarketDeal()
            {
                m_Cost = input,
                m_ModelNameCost = inputModel,

                m_Gain = output,
                m_ModelNameGain = outputModel,

                m_Dealer = dealer,
                dealManager = this
            };
        }

        public class Logic : PersistantData_Base
        {
            public int m_CurrentDeal;
        }
    }
}
