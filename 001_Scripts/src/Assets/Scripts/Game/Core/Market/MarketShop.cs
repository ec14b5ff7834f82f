/*
 * A market shop generator that offers one bubble per deal and runs each trade through the basket.
 * ManualStart picks a deal manager from m_Dealer and passes DealHasBeenValidated as its callback.
 * It then sizes the deal, bubble and position arrays to the manager's simultaneous-deal count and
 * fills the positions for that dealer. Each ManualUpdate rebuilds missing bubbles and marks
 * whether each deal is affordable. Touching a bubble opens the basket on that deal, and validation
 * destroys all bubbles so the next update redraws them. ManualStart must run before ManualUpdate,
 * EnterStage or a touch, since those use dealManager and the arrays it creates.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core.Progression.Deal;
//using TalreLin.BigNumbers.GUI;
using TalreLin.BigNumbers.Sound;
using TalreLin.ScTracking;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TalreLin.BigNumbers.Core.Market
{
    /// <summary>
    /// Shops register with MarketShopManager in Start and leave it in OnDestroy, so lookups by
    /// stage or dealer only see live shops.
    /// </summary>
    public class MarketShop : GeneratorBase
    {
        // ────────── Paramètre d'inspecteur ──────────
        public MarketDeal.Dealer m_Dealer;
        
        /// <summary>
        /// Key used by MarketShopManager.GetShop(stage) to find this shop.
        /// </summary>
        public ScTreasure.StageChoice m_StageChoice;
        /// <summary>
        /// Created in ManualStart from m_Dealer and stays null until then; IsADealPossible checks
        /// for this.
        /// </summary>
        public MarketDealManager dealManager;
        // ───────────────────────────── Positions 3-D ─────────────────────────────
        [SerializeField] protected Transform m_DealerCostPosition;
        [SerializeField] protected Transform m_DealerGainPosition;
        [SerializeField] protected Transform m_DealerPosition;
        
        // ───────────────────────────── Explosion FX ─────────────────────────────
        [SerializeField] private ParticleSystem m_InboxExplosion;
        // ───────────────────────────── Variables internes ───────────────────────
        protected int m_CurrentDealInBasket;
        protected MarketDeal[] m_ADeal;        // échanges proposés
        protected MarketBubble[] m_ABubble;    // bulles correspondantes
        /// <summary>
        /// Local positions, indexed like m_ABubble and m_ADeal; slots a dealer block leaves unset
        /// stay at the origin.
        /// </summary>
        protected Vector3[] m_ABubblePos;
        protected bool m_MustCreateBubble = true;
        /// <summary>
        /// Reused list, cleared on every Update instead of being reallocated.
        /// </summary>
        protected List<Model> m_Models = new();

        // ────────── Logique persistée ──────────
        [Serializable]
        public class Logic : PersistantData_TsGeneratorBase
        {
            /// <summary>
            /// Deal manager data persisted together with the base generator data.
            /// </summary>
            [SerializeField] public PersistantData_MarketDealMgr m_DataMarketMgr = new();
        }
        
        // ==============================================================  UNITY  ==============================================================
        
        public override void Start()
        {
            base.Start();
            // enregistre la boutique
            MarketShopManager.Instance.RegisterShop(this);
            // An inspector-assigned particle system wins over the child lookup.
            m_InboxExplosion = m_InboxExplosion ? m_InboxExplosion : transform.Find("InBoxExplosion").GetComponent<ParticleSystem>();
        }

        public void OnDestroy()
        {
            // Keeps the static registry from returning a destroyed shop.
            MarketShopManager.Instance.UnregisterShop(this);
        }
        
        public override void Update()
        {
            base.Update();
            UpdateCountersVisibility();
        }

        /// <summary>
        /// Each frame gathers the models this shop involves and forces their counters visible. A
        /// buyable shop adds Stone, and an opened shop adds both models of every live bubble. A
        /// model may be added twice, which only repeats the same call.
        /// </summary>
        private void UpdateCountersVisibility()
        {
            m_Models.Clear();

            if (m_Logic.m_State == Models.GeneratorBase.State.Buyable)
                m_Models.Add(Model.Stone);
            if (m_Logic.m_State == Models.GeneratorBase.State.Opened && m_ABubble != null)
            {
                for (var i = 0; i < m_ABubble.Length; i++)
                {
                    var bubble = m_ABubble[i];
                    if (!bubble) continue;
                    m_Models.Add(bubble.ModelName1);
                    m_Models.Add(bubble.ModelName2);
                }
            }

            // Met à jour la visibilité de chaque compteur
            if (!BkBasket.Inst.m_IsOpen && !BkBasket.Inst.m_IsClosing)
            {
                foreach (var model in m_Models)
                {
                    BkCounterMgr.Inst.SetCounterVisible(model, true);
                }
            }
        }


        // ==============================================================  LIFE‑CYCLE  ==============================================================
        public override void ManualStart()
        {
            base.ManualStart();

            // Each listed dealer gets its own manager, and all of them report a finished trade
            // back through DealHasBeenValidated.
            switch (m_Dealer)
            {
                case MarketDeal.Dealer.Apple:
                    dealManager = new AppleDealManager(DealHasBeenValidated);
                    break;
                case MarketDeal.Dealer.Fish:
                    dealManager = new FishDealManager(DealHasBeenValidated);
                    break;
                case MarketDeal.Dealer.Gold:
                    dealManager = new GoldDealManager(DealHasBeenValidated);
                    break;
                case MarketDeal.Dealer.Bees:
                    dealManager = new BeeDealManager(DealHasBeenValidated);
                    break;
                case MarketDeal.Dealer.Casino:
                    dealManager = new CasinoDealManager(DealHasBeenValidated);
                    break;
                case MarketDeal.Dealer.Food:
                    dealManager = new FoodDealManager(DealHasBeenValidated);
                    break;
                case MarketDeal.Dealer.Alea:
                    dealManager = new RandomDealManager(DealHasBeenValidated);
                    break;
            }

            // Deals are created before the count is read, so the count reflects the created deals.
            dealManager.CreateDeals();

            var nb = dealManager.GetNbDealSimultaneous();

            // The three arrays share length nb, so the same index means the same deal slot.
            m_ADeal = new MarketDeal[nb];
            m_ABubble = new MarketBubble[nb];
            m_ABubblePos = new Vector3[nb];

            // Default for slot 0, kept only by dealers whose block does not overwrite it.
            m_ABubblePos[0] = new Vector3(4.3f, 3.5f, -1);

            if (m_Dealer == MarketDeal.Dealer.Apple)
            {
                m_ABubblePos[0] = new Vector3(4.3f, 3.5f, -3);
                m_ABubblePos[1] = new Vector3(4.39f, 2.29f, -3);
                m_ABubblePos[2] = new Vector3(3.94f, 1.04f, -3);
            }
            if (m_Dealer == MarketDeal.Dealer.Fish)
            {
                m_ABubblePos[0] = new Vector3(.9f, 3.22f, -1);
                m_ABubblePos[1] = new Vector3(1.31f, 1.94f, -1);
                m_ABubblePos[2] = new Vector3(.6f, .63f, -1);
            }
            if (m_Dealer == MarketDeal.Dealer.Food)
            {
                m_ABubblePos[0] = new Vector3(3, 4.2f, -1);
                m_ABubblePos[1] = new Vector3(3.88f, 3.09f, -1);
                m_ABubblePos[2] = new Vector3(3.37f, 1.75f, -1);
            }
            if (m_Dealer == MarketDeal.Dealer.Alea)
            {
                m_ABubblePos[0] = new Vector3(3.24f, 3.5f, -1);
                m_ABubblePos[1] = new Vector3(3.26f, 2, -1);
            }
            // Gold writes four slots, so its manager must report at least four simultaneous deals;
            // Apple, Fish, Food and Bees need three, and Alea needs two.
            if (m_Dealer == MarketDeal.Dealer.Gold)
            {
                m_ABubblePos[0] = new Vector3(3.16f, 7.5f, -1);
                m_ABubblePos[1] = new Vector3(3.48f, 6, -1);
                m_ABubblePos[2] = new Vector3(3.24f, 3.8f, -1);
                m_ABubblePos[3] = new Vector3(3f, 2.3f, -1);

            }
            if (m_Dealer == MarketDeal.Dealer.Bees)
            {
                m_ABubblePos[0] = new Vector3(3.16f, 5.41f, -1);
                m_ABubblePos[1] = new Vector3(3.48f, 4, -1);
                m_ABubblePos[2] = new Vector3(3.4f, 2.6f, -1);
            }
            if (m_Dealer == MarketDeal.Dealer.Casino)
            {
                m_ABubblePos[0] = new Vector3(2.55f, 3.7f, -1);

            }
        }
        public override void EnterStage()
        {
            dealManager.ShowCounters();
        }
        public override void ManualUpdate()
        {
            base.ManualUpdate();
            UpdateBubbles();
        }

        // ==============================================================  BUBBLES  ==============================================================
        void DestroyBubbles(int which)
        {
            // Destroy is deferred to the end of the frame, so the slot is cleared at once to let
            // UpdateBubbles see it as empty.
            if (m_ABubble[which] != null)
            {
                Destroy(m_ABubble[which].gameObject);
                m_ABubble[which] = null;
            }
        }

        void DestroyAllBubbles()
        {
            for (int i = 0; i < m_ABubble.Length; i++)
                DestroyBubbles(i);
        }

        /// <summary>
        /// Nothing is built unless the shop is opened, the slot is empty and the basket is closed.
        /// A gain of 1 omits the gain number: a cost of 5 for a gain of 1 shows number, cost icon
        /// and gain icon. A gain of 2 adds the 2 before the gain icon.
        /// </summary>
        protected virtual void CreateBubble(int which)
        {
            if (m_Logic.m_State != Models.GeneratorBase.State.Opened)
                return;

            if (m_ABubble[which] != null)
                return;

            if (BkBasket.Inst.IsOpen())
                return;

            var deal = dealManager.GetCurrentDeal(which);

            if (deal.m_Gain == 1)
                m_ABubble[which] = MarketBubbleManager.Inst.CreateBubbleIntIconIcon(deal.m_Cost, deal.m_ModelNameCost, deal.m_ModelNameGain, GetCallAction(which));
            else
                m_ABubble[which] = MarketBubbleManager.Inst.CreateBubbleIntIconIntIcon(deal.m_Cost, deal.m_ModelNameCost, deal.m_Gain, deal.m_ModelNameGain, GetCallAction(which));

            m_ABubble[which].transform.parent = transform;
            m_ABubble[which].transform.localPosition = m_ABubblePos[which];
            // The last character of this name is the slot index that Child_OnTouchUp parses back,
            // so only slots 0–9 round-trip.
            m_ABubble[which].name = "Bubble" + which;
        }

        void UpdateBubbles()
        {
            for (int i = 0; i < m_ABubble.Length; i++)
            {
                // Creation is skipped while the basket is closing; CreateBubble itself skips while
                // it is open.
                if (m_ABubble[i] == null && !BkBasket.Inst.m_IsClosing)
                    CreateBubble(i);

                if (m_ABubble[i] != null)
                    m_ABubble[i].SetDealPossible(IsADealPossible(i));
            }
        }

        // ==============================================================  TOUCH / OPEN  =========================================================
        public override void Child_OnTouchUp(string TouchedObjectName)
        {
            base.Child_OnTouchUp(TouchedObjectName);

            if (m_Logic.m_State == Models.GeneratorBase.State.Opened && !BkBasket.Inst.IsOpenOrAskedToOpen())
            {
                // For "Bubble2" the last character gives slot 2; a name ending in a non-digit
                // fails TryParse and does nothing.
                var lastChar = TouchedObjectName[^1].ToString();
                if (int.TryParse(lastChar, out var which) && m_ABubble[which] != null)
                    CallAction(which);
            }
            else if (m_Logic.m_State == Models.GeneratorBase.State.Constructing && ScTreasure.Inst.IsModeEditorOrVALROVIA())
            {
                m_Logic.m_State = State.InBox;
            }
        }

        /// <summary>
        /// Plays three sounds, sets the state to Opened, swaps the in-box visual for the opened one
        /// and fires the explosion.
        /// </summary>
        public override void StartStateOpened()
        {
            SoundMgr.PlaySoundOnCam("FX/NOOM_REACTION_YEAH_06", 0.4f);
            SoundMgr.PlaySoundOnCam("Sound/TransfoDoTen", 0.4f);
            SoundMgr.PlaySoundOnCam("Sound/SuperwinEarthquake", 0.4f);
            m_Logic.m_State = Models.GeneratorBase.State.Opened;
            if (m_GOInBox)
                m_GOInBox.SetActive(false);
            if (m_GOOpened)
                m_GOOpened.SetActive(true);
            m_InboxExplosion.gameObject.SetActive(true);
            m_InboxExplosion.Play();
        }
        /// <summary>
        /// The guard stops a second tap from reopening a basket that is already open or requested.
        /// </summary>
        private void CallAction(int _Which)
        {
            if (BkBasket.Inst.IsOpenOrAskedToOpen())
                return;
            BkBasket.Inst.AskToOpen();

            m_CurrentDealInBasket = _Which;

            // The deal object from the manager is filled with this shop's transforms and dealer
            // before the basket receives it.
            var deal = dealManager.GetCurrentDeal(_Which);
            deal.m_DealerCostPosition = m_DealerCostPosition;
            deal.m_DealerPosition = m_DealerPosition;
            deal.m_DealerGainPosition = m_DealerGainPosition;
            deal.m_Dealer = m_Dealer;

            // The basket starts on the cost model, the one being subtracted.
            BkBasket.Inst.SetCurrentModel(deal.m_ModelNameCost);

            var visuM = BasketProgression.ComputeBasketVisuMode();
            BkBasket.Inst.OpenForSubstraction(visuM, BkBasket.GuideMode.FullyGuided, deal, null);
        }

        // Delegate wrappers pour System.Action
        void CallAction0() => CallAction(0);
        void CallAction1() => CallAction(1);
        void CallAction2() => CallAction(2);
        void CallAction3() => CallAction(3);

        /// <summary>
        /// Bubbles take a System.Action, so each slot gets a fixed wrapper; any index above 2 maps
        /// to CallAction3.
        /// </summary>
        protected Action GetCallAction(int i)
        {
            if (i == 0) return CallAction0;
            if (i == 1) return CallAction1;
            if (i == 2) return CallAction2;
            return CallAction3;
        }


        // ==============================================================  DEAL SUCCESS  ==============================================================
        public virtual void DealHasBeenValidated()
        {
            DestroyAllBubbles();
            m_MustCreateBubble = true;        // => permet la recréation
        }

        /// <summary>
        /// True when the cost model's counter reaches the deal cost and the basket is neither open
        /// nor closing. For a cost of 12, a counter of 15 gives true and a counter of 11 gives
        /// false. Before ManualStart it returns false.
        /// </summary>
        public bool IsADealPossible(int which)
        {
            if (dealManager == null)
                return false;

            MarketDeal deal = dealManager.GetCurrentDeal(which);
            return BkCounterMgr.Inst.GetCounter(deal.m_ModelNameCost).GetNb() >= deal.m_Cost && !BkBasket.Inst.m_IsClosing && !BkBasket.Inst.m_IsOpen;
        }

        public bool IsADealPossibleInAllBubble()
        {
            for (int i = 0; i < 1; i++)
            {
                if (IsADealPossible(i))
                    return true;
            }
            return false;
        }
    }
}
