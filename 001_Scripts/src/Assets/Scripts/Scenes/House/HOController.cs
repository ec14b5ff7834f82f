/*
 * Runs one house's purchase, build and gift cycle as a state machine that an owner ticks by
 * calling Update and LateUpdate. It also feeds time through UpdateTimeSpan, because stateTimeSpan
 * grows nowhere else. Update compares state with stateOld and runs the one-time entry work in
 * UpdateStateStart before the per-frame checks in UpdateState. A purchase starts from a market
 * bubble tap, which opens the basket on a deal; the deal's nested manager moves the state on when
 * that deal is validated and closed. Each opened gift advances elementDealIndex, which decides
 * which house elements are shown, and then spawns candies thrown from the house.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Candies;
using TalreLin.BigNumbers.Core.Information;
using TalreLin.BigNumbers.Core.UI;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Sound;
using static TalreLin.BigNumbers.Maths.InterpolateFct;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.BigNumbers.Core.House
{
    /// <summary>
    /// Serializable, with [SerializeField] on state, elementDealIndex and the throw ranges, so a
    /// host's inspector can show and edit them.
    /// </summary>
    [Serializable]
    public class HouseController
    {
        /// <summary>
        /// The last state whose entry work ran; when state differs from it, the next Update calls
        /// UpdateStateStart.
        /// </summary>
        private HouseControllerState stateOld;

        /// <summary>
        /// Random wait in seconds that Chill uses before offering the next gift; it is picked on
        /// entering Chill.
        /// </summary>
        private float duration;
        private float elapsed;
        /// <summary>
        /// Time spent in the current state. It is compared in seconds against deal durations and is
        /// reset on each state entry unless dontResetTimeSpan is set.
        /// </summary>
        private TimeSpan stateTimeSpan;

        /// <summary>
        /// The setter only records the value; the entry work for the new state runs on the next
        /// Update.
        /// </summary>
        public HouseControllerState State { set { state = value; } get { return state; } }

        [SerializeField]
        private HouseControllerState state = HouseControllerState.Teasing;

        public TimeSpan StateTimeSpan { set { stateTimeSpan = value; } get { return stateTimeSpan; } }

        private House house;

        /// <summary>
        /// Bubbles shown for the house purchase and for the next element purchase; CleanBubbles
        /// destroys both on every state entry.
        /// </summary>
        private MarketBubble houseDealBubble;
        private MarketBubble houseElementDealBubble;

        private HouseProgression progression;

        /// <summary>
        /// Index of the next element deal to offer; deals below it are already opened, so it also
        /// counts opened elements.
        /// </summary>
        [SerializeField]
        private int elementDealIndex = 0;
        public int ElementDealIndex { set { elementDealIndex = value; } get { return elementDealIndex; } }
        /// <summary>
        /// Starts at -1, which never equals the clamped index, so the first Update always refreshes
        /// element visibility.
        /// </summary>
        private int elementDealIndexOld = -1;

        //-- Animation
        private bool moleListener = false;
        private bool giftListener = false;

        /// <summary>
        /// One-shot flag: when true, the next state entry keeps the accumulated stateTimeSpan, then
        /// clears the flag.
        /// </summary>
        private bool dontResetTimeSpan = false;
        public bool DontResetTimeSpan { set { dontResetTimeSpan = value; } get { return dontResetTimeSpan; } }

        /// <summary>
        /// Set on entering OpeningGift so candies spawn once after a delay; cleared once they are
        /// spawned.
        /// </summary>
        private bool generateCandies = false;

        //-- Candies
        [SerializeField]
        private Vector2 VExploseMin = new Vector2(-5f, 10f);
        [SerializeField]
        private Vector2 VExploseMax = new Vector2(5f, 12f);

        /// <summary>
        /// Candies spawned from opened gifts; UpdateCandies drops entries that have been destroyed.
        /// </summary>
        public List<CandyItem> candies = new List<CandyItem>();

        public HouseController(House house, HouseProgression progression)
        {
            this.house = house;
            this.progression = progression;
        }

        public House House { get { return house; } }

        /// <summary>
        /// Order matters here: element visibility is refreshed first, then entry work runs before
        /// UpdateState, so a state set from outside gets its setup before its first tick. A state
        /// changed inside UpdateState gets its entry work on the following call.
        /// </summary>
        public void Update()
        {
            // Clamped because the index is editable in the inspector, and UpdateHouseElements
            // receives the index minus one.
            elementDealIndex = (elementDealIndex < 0) ? 0 : elementDealIndex;
            if (elementDealIndex != elementDealIndexOld)
            {
                UpdateHouseElements(elementDealIndex - 1);
            }

            if (state != stateOld)
            {
                UpdateStateStart();
            }
            UpdateState();

            UpdateDealPossible();

            UpdateCandies();
        }

        /// <summary>
        /// Entry work for the state just reached: resets timers, reapplies element visibility,
        /// destroys old bubbles and unhooks tap handlers, then sets house, mole and noom visuals
        /// for the new state. Where IsModeEditorOrVALROVIA holds, it also hooks touch handlers that
        /// jump ahead.
        /// </summary>
        public void UpdateStateStart()
        {
            if (! dontResetTimeSpan)
            {
                stateTimeSpan = new TimeSpan();
            } else
            {
                dontResetTimeSpan = false;
            }
            elapsed = 0;
            UpdateHouseElements(elementDealIndex - 1);
            // Bubbles are rebuilt per state, so the old ones go before the waiting states create
            // new ones.
            CleanBubbles();
            // Removing handlers before re-adding them keeps repeated entries from stacking the
            // subscriptions that CleanListeners removes.
            CleanListeners();

            switch (state)
            {
                case HouseControllerState.Teasing:
                    house.HouseState = HouseState.Teasing;
                    house.Mole.State = HouseMoleState.Closed;
                    if (ScTreasure.Inst.IsModeEditorOrVALROVIA())
                    {
                        house.Generator.transform.Find("States/Teasing").GetComponent<Utilities.Touchable>().OnTouchUpEvent += OnClicked_JumpTeasing;
                    }
                    break;
                case HouseControllerState.WaitForBuyingHouse:
                    CreateBubble(progression.houseDeal);
                    house.HouseState = HouseState.WaitingForBuilding;
                    house.Mole.State = HouseMoleState.Closed;
                    if (ScTreasure.Inst.IsModeEditorOrVALROVIA())
                    {
                        house.Generator.transform.Find("States/WaitingForBuilding").GetComponent<Utilities.Touchable>().OnTouchUpEvent += OnClicked_JumpTeasing;
                    }
                    break;
                case HouseControllerState.BuildingHouse:
                    house.HouseState = HouseState.Building;
                    house.Mole.State = HouseMoleState.Closed;
                    if (ScTreasure.Inst.IsModeEditorOrVALROVIA())
                    {
                        house.Generator.transform.Find("States/Building").GetComponent<Utilities.Touchable>().OnTouchUpEvent += OnClicked_FinishBuildingHouse;
                    }
                    break;

                case HouseControllerState.WaitForOpeningHouse:
                    house.HouseState = HouseState.WaitingForOpening;
                    house.NoomState = HouseNoomState.Idle;
                    house.Mole.State = HouseMoleState.Closed;
                    // Tapping the finished house's gift goes through OnClicked_OpenHouseGift to
                    // Chill.
                    house.Generator.Gift.OnTouchUpEvent += OnClicked_OpenHouseGift;
                    break;

               
                case HouseControllerState.Chill:
                    // Relies on enum order: the house is raised to Closed only if it is at an
                    // earlier stage, so an Open house is not shut again.
                    if (house.HouseState < HouseState.Closed)
                    {
                        house.HouseState = HouseState.Closed;
                    }
                    house.Mole.State = HouseMoleState.Closed;
                    house.NoomState = HouseNoomState.Loop;
                    // The int overload of Random.Range excludes its max, so the wait is a whole
                    // number from 10 to 19 seconds.
                    duration = UnityEngine.Random.Range(10, 20);
                    if (ScTreasure.Inst.IsModeEditorOrVALROVIA())
                    {
                        house.Mole.GetComponent<Utilities.Touchable>().OnTouchUpEvent += OnClicked_WaitForBuyingGift;
                    }
                    break;
                case HouseControllerState.WaitForBuyingGift:
                    // Bubble for the deal at elementDealIndex; tapping it calls
                    // OnClicked_StartBuildingGift.
                    CreateBubble(progression.GetElementDeal(elementDealIndex));
                    house.Mole.State = HouseMoleState.Open;
                    if (house.HouseState < HouseState.Closed)
                    {
                        house.HouseState = HouseState.Closed;
                    }
                    break;
                case HouseControllerState.BuildingGift:
                    house.Mole.State = HouseMoleState.Closed;
                    house.NoomState = HouseNoomState.Loop;

                    if (ScTreasure.Inst.IsModeEditorOrVALROVIA())
                    {
                        house.Mole.GetComponent<Utilities.Touchable>().OnTouchUpEvent += OnClicked_FinishBuildingGift;
                    }
                    if (house.HouseState < HouseState.Closed)
                    {
                        house.HouseState = HouseState.Closed;
                    }
                    break;
                case HouseControllerState.WaitForOpeningGift:
                    house.Mole.State = HouseMoleState.OpenPresent;
                    house.NoomState = HouseNoomState.Loop;
                    if (house.HouseState < HouseState.Closed)
                    {
                        house.HouseState = HouseState.Closed;
                    }
                    break;
                case HouseControllerState.OpeningGift:
                    house.Mole.State = HouseMoleState.Closed;
                    house.HouseState = HouseState.Open;
                    house.NoomState = HouseNoomState.Happy;
                    SoundMgr.PlaySoundOnCam(house.HappyElementSound);
                    // The candies themselves are spawned in UpdateState, after the noom reaction
                    // has had 2 seconds.
                    generateCandies = true;
                    break;
            }

            // Recording the state here makes the entry work run once per change.
            stateOld = state;
        }

        /// <summary>
        /// Per-frame checks that advance the current state by level, elapsed time or counters. A
        /// transition only sets state, and its entry work runs on the following Update.
        /// </summary>
        public void UpdateState()
        {
            elapsed += Time.deltaTime;
            var HEDeal = progression.GetElementDeal(elementDealIndex);

            switch (state)
            {
                case HouseControllerState.Teasing:
                    // Unlocks the purchase once the diamond progression level reaches the
                    // requirement; a requirement of 3 unlocks at level 3.
                    if (progression.houseDeal.m_ConstellationsRequired <= DiamondProgressionManager.Inst.Level)
                    {
                        state = HouseControllerState.WaitForBuyingHouse;
                    }
                    break;
                case HouseControllerState.WaitForBuyingHouse:
                    // Reveals the cost counter while the purchase is pending, but only when the
                    // house is active and the counter manager exists.
                    if (house.gameObject.activeInHierarchy && BkCounterMgr.Inst != null && !BkCounterMgr.Inst.IsCounterVisible(progression.houseDeal.m_ModelNameCost))
                    {
                        BkCounterMgr.Inst.SetCounterVisible(progression.houseDeal.m_ModelNameCost, true);
                    }
                    break;
                case HouseControllerState.BuildingHouse:
                    // Progress and remaining time come from elapsed seconds: 30 s into a 60 s
                    // build gives 0.5 and a 30 s timer. The timer is floored at 0, and percent is
                    // only floored at 0.
                    float percent = (float)stateTimeSpan.TotalSeconds / (progression.houseDeal.m_BuildingDuration);
                    percent = (percent < 0) ? 0 : percent;
                    float timer = progression.houseDeal.m_BuildingDuration - (float)stateTimeSpan.TotalSeconds;
                    timer = (timer < 0) ? 0 : timer;
                    house.Generator.AutoGauge.SetPercent(percent);
                    house.Generator.AutoGauge.SetTimer(timer);
                    // Uses >=, so the house finishes exactly at the duration; BuildingGift uses >
                    // instead.
                    if (stateTimeSpan.TotalSeconds >= progression.houseDeal.m_BuildingDuration)
                    {
                        state = HouseControllerState.WaitForOpeningHouse;
                    }
                    break;
                case HouseControllerState.Chill:
                    // After the random wait, the next gift is offered if one remains; once all
                    // element deals are bought, the house stays in Chill with the noom looping.
                    if (stateTimeSpan.TotalSeconds > duration)
                    {
                        if (elementDealIndex < progression.elementDeals.Count)
                        {
                            state = HouseControllerState.WaitForBuyingGift;
                        }
                        else
                        {
                            house.NoomState = HouseNoomState.Loop;
                        }
                    }
                    break;
                case HouseControllerState.WaitForBuyingGift:
                    if (house.gameObject.activeInHierarchy && BkCounterMgr.Inst != null && !BkCounterMgr.Inst.IsCounterVisible(progression.GetElementDeal(elementDealIndex).m_ModelNameCost))
                    {
                        BkCounterMgr.Inst.SetCounterVisible(HEDeal.m_ModelNameCost, true);
                    }
                    break;
                case HouseControllerState.BuildingGift:
                    percent = (float)stateTimeSpan.TotalSeconds / (HEDeal.m_BuildingDuration);
                    percent = (percent < 0) ? 0 : percent;
                    timer = HEDeal.m_BuildingDuration - (float)stateTimeSpan.TotalSeconds;
                    timer = (timer < 0) ? 0 : timer;
                    house.Mole.AutoGauge.SetPercent(percent);
                    house.Mole.AutoGauge.SetTimer(timer);
                    if (stateTimeSpan.TotalSeconds > HEDeal.m_BuildingDuration)
                    {
                        state = HouseControllerState.WaitForOpeningGift;
                    }

                    // The mole gauge is shown only after the first second of the build.
                    if (stateTimeSpan.TotalSeconds > 1 && ! house.Mole.AutoGauge.gameObject.activeInHierarchy)
                    {
                        house.Mole.AutoGauge.gameObject.SetActive(true);
                    }
                    break;
                case HouseControllerState.WaitForOpeningGift:
                    // The mole tap handler is hooked once, 0.5 s after entry; moleListener guards
                    // it and CleanListeners resets it.
                    if (stateTimeSpan.TotalSeconds > 0.5f && ! moleListener)
                    {
                        moleListener = true;
                        house.Mole.GetComponent<Utilities.Touchable>().OnTouchUpEvent += OnClicked_OpenHouseElementGift;
                    }
                    break;
                case HouseControllerState.OpeningGift:
                    // 3 sec for noom reaction
                    if (stateTimeSpan.TotalSeconds > 2 && generateCandies)
                    {
                        // elementDealIndex was incremented when the gift opened, so index minus
                        // one is the deal just opened.
                        var openedDeal = progression.GetElementDeal(elementDealIndex - 1);
                        int min = openedDeal.m_MinCandies;
                        int max = openedDeal.m_MaxCandies;
                        // The int Random.Range excludes its max: min 3 and max 6 spawn 3 to 5
                        // candies, and equal min and max spawn min.
                        GenerateCandies(UnityEngine.Random.Range(min, max));
                        generateCandies = false;
                    }
                    // From 3 s on, if the opened element has a noom, the noom is placed on it and
                    // frozen; the Static check makes this happen once per opening.
                    if (stateTimeSpan.TotalSeconds > 3 && house.NoomState != HouseNoomState.Static && house.GetElement(progression.GetElementDeal(elementDealIndex - 1).m_HouseElementName).HasNoom())
                    {
                        house.SetNoomElement = progression.GetElementDeal(elementDealIndex - 1).m_HouseElementName;
                        house.NoomState = HouseNoomState.Static;
                    }
                    // After 10 s the cycle returns to Chill, which offers the next element.
                    if (stateTimeSpan.TotalSeconds > 10)
                    {
                        state = HouseControllerState.Chill;
                    }
                    break;
            }
        }

        /// <summary>
        /// This is the only place stateTimeSpan grows; Update never adds to it, so the owner must
        /// call this for timed states to progress.
        /// </summary>
        public void UpdateTimeSpan(TimeSpan timeSpan)
        {
            stateTimeSpan += timeSpan;
        }

        /// <summary>
        /// Opens every element, then closes those past idx in elementDeals order: idx -1 closes all
        /// listed elements, and idx 1 leaves the first two open. Elements not listed in any deal
        /// stay open. It also records elementDealIndexOld so Update does not repeat the refresh.
        /// </summary>
        public void UpdateHouseElements(int idx)
        {
            house.OpenAllElements();

            int i = 0;
            foreach (var HEDeal in progression.elementDeals)
            {
                if (i > idx){
                    house.CloseElement(HEDeal.m_HouseElementName);
                }else{
                    house.OpenElement(HEDeal.m_HouseElementName);
                }
                i++;
            }

            elementDealIndexOld = elementDealIndex;
        }

        #region Candies

        /// <summary>
        /// Drops destroyed candies, which Unity reports as null, and sets each candy's ground
        /// height to the house ground's current y. It also shows the candy counter while any candy
        /// is out.
        /// </summary>
        private void UpdateCandies()
        {
            candies.RemoveAll(c => c == null);

            candies.ForEach(delegate (CandyItem c)
            {
                c.YGround = house.OutsideGround.position.y;
            });

            if (house.gameObject.activeInHierarchy && candies.Count > 0 && !BkCounterMgr.Inst.IsCounterVisible(Model.Candy))
            {
                BkCounterMgr.Inst.SetCounterVisible(Model.Candy, true);
            }
        }

        /// <summary>
        /// Each candy receives its loop index, which sets its depth offset.
        /// </summary>
        public void GenerateCandies(int count)
        {
            for (int i = 0; i < count; i++)
            {
                candies.Add(GenerateCandy(i));
            }
        }

        private CandyItem GenerateCandy(int index)
        {
            // Created under OutsideGround, so the candy lives under the house's ground transform.
            CandyItem item = ModelBank.GetModel(Model.Candy).CreateItem(house.OutsideGround.gameObject, new Vector3(0, 0, -2), 0, ItemBase.ModelType.Positiv) as CandyItem;

            // Moved to the happy element's world x and y with z 0, then given local z from its
            // index: index 4 gives -0.4, so candies do not share a depth.
            var position = item.transform.position;
            position.z = 0;
            position.y = house.HappyElement.transform.position.y;
            position.x = house.HappyElement.transform.position.x;

            item.transform.position = position;

            position = item.transform.localPosition;
            position.z = index * -0.1f;
            item.transform.localPosition = position;

            // Physics is enabled before ThrowIt launches the candy.
            item.ActivatePhysic(true);

            item.SetIsInBasket(false);

            item.ThrowIt(VExploseMin, VExploseMin, house.OutsideGround.position.y);

            return item;
        }

        #endregion

        #region Handle Deal

        /// <summary>
        /// Bridges the market's deal callbacks to this controller. Nothing happens on validation
        /// alone; only once the deal is validated and closed does the house move to BuildingHouse.
        /// </summary>
        public class HouseDealManager : MarketDealManager
        {
            HouseController controller;

            public HouseDealManager(Action dealValidated, HouseController controller) : base(dealValidated)
            {
                this.controller = controller;
            }

            override public void DealHasBeenValidated(MarketDeal deal)
            { }

            override public void DealHasBeenValidatedAndClosed(MarketDeal deal)
            {
                controller.BuildingHouseDealConcluded();
            }
        }

        /// <summary>
        /// Starts the house build, which BuildingHouse then times against
        /// houseDeal.m_BuildingDuration.
        /// </summary>
        private void BuildingHouseDealConcluded()
        {
            state = HouseControllerState.BuildingHouse;
        }

        #endregion

        // -- Handle element deal

        public class HouseElementDealManager : MarketDealManager
        {
            /// <summary>
            /// Controller to notify; it works like HouseDealManager but moves to BuildingGift when
            /// the element deal closes.
            /// </summary>
            HouseController controller;

            public HouseElementDealManager(Action dealValidated, HouseController controller) : base(dealValidated)
            {
                this.controller = controller;
            }

            override public void DealHasBeenValidated(MarketDeal deal)
            { }

            override public void DealHasBeenValidatedAndClosed(MarketDeal deal)
            {
                controller.BuildingHouseElementDealConcluded();
            }
        }

        /// <summary>
        /// Starts the gift build, timed by the current element deal's m_BuildingDuration.
        /// </summary>
        private void BuildingHouseElementDealConcluded()
        {
            state = HouseControllerState.BuildingGift;
        }

        #region Clicks

        /// <summary>
        /// Editor shortcut from the teasing house straight to the purchase offer, skipping the
        /// level check.
        /// </summary>
        private void OnClicked_JumpTeasing(Utilities.Touchable touchable)
        {
            house.Generator.transform.Find("States/WaitingForBuilding").GetComponent<Utilities.Touchable>().OnTouchUpEvent -= OnClicked_JumpTeasing;
            state = HouseControllerState.WaitForBuyingHouse;
        }

        #region Start Building House

        /// <summary>
        /// Bubble tap for the house purchase. It is ignored while a clouds transition plays or the
        /// basket is open or asked to open, so no second basket session starts from here. Otherwise
        /// it opens the basket in subtraction mode on houseDeal with a HouseDealManager, whose
        /// close callback starts the build.
        /// </summary>
        private void OnClicked_StartBuildingHouse()
        {
            // In editor modes, holding LeftControl skips payment and starts building at once.
            if (ScTreasure.Inst.IsModeEditorOrVALROVIA() && Input.GetKey(KeyCode.LeftControl)) // TEMP Editor
            {
                state = HouseControllerState.BuildingHouse;
            }
            else if (Transition.IsPlayingCloudsTransition() || BkBasket.Inst.IsOpenOrAskedToOpen())
            {
                return;
            }
            else
            {
                BkBasket.Inst.AskToOpen();

                // The cost position and a fresh deal manager are written onto the shared houseDeal
                // on every tap before the basket receives it.
                progression.houseDeal.m_DealerCostPosition = house.Generator.DealCostPosition;
                progression.houseDeal.dealManager = new HouseDealManager(BuildingHouseDealConcluded, this);

                BkBasket.Inst.SetCurrentModel(progression.houseDeal.m_ModelNameCost);

                BkBasket.VisuMode visuMode = BasketProgression.ComputeBasketVisuMode();
                BkBasket.Inst.OpenForSubstraction(visuMode, BkBasket.GuideMode.FullyGuided, progression.houseDeal);

                // The bubble goes while the basket handles payment; a new one appears only when
                // WaitForBuyingHouse is entered again.
                CleanBubbles();
            }
        }

        #endregion

        /// <summary>
        /// Editor shortcut that ends the house build without waiting.
        /// </summary>
        private void OnClicked_FinishBuildingHouse(Utilities.Touchable touchable)
        {
            house.Generator.transform.Find("States/Building").GetComponent<Utilities.Touchable>().OnTouchUpEvent -= OnClicked_FinishBuildingHouse;
            state = HouseControllerState.WaitForOpeningHouse;
        }

        #region Open gift

        /// <summary>
        /// Plays the opening explosion and sounds, then settles into Chill, whose entry unhooks
        /// this handler through CleanListeners.
        /// </summary>
        private void OnClicked_OpenHouseGift(Utilities.Touchable touchable)
        {
            house.Explosion.gameObject.SetActive(true);
            house.Explosion.Play();

            SoundMgr.PlaySoundOnCam("FX/NOOM_REACTION_YEAH_06");
            SoundMgr.PlaySoundOnCam("Sound/TransfoDoTen");
            SoundMgr.PlaySoundOnCam("Sound/SuperwinEarthquake");

            state = HouseControllerState.Chill;
        }

        #endregion
        #region Start Building Gift

        /// <summary>
        /// Editor mole tap in Chill that skips the random wait, with the same remaining-deal check
        /// as UpdateState.
        /// </summary>
        private void OnClicked_WaitForBuyingGift(Utilities.Touchable touchable)
        {
            house.Mole.GetComponent<Utilities.Touchable>().OnTouchUpEvent -= OnClicked_WaitForBuyingGift;

            if (elementDealIndex < progression.elementDeals.Count)
            {
                state = HouseControllerState.WaitForBuyingGift;
            }
            else
            {
                house.NoomState = HouseNoomState.Loop;
            }
        }

        /// <summary>
        /// Counterpart of OnClicked_StartBuildingHouse for the deal at elementDealIndex, using the
        /// mole's cost position and a HouseElementDealManager.
        /// </summary>
        private void OnClicked_StartBuildingGift()
        {
            if (ScTreasure.Inst.IsModeEditorOrVALROVIA() && Input.GetKey(KeyCode.LeftControl)) // TEMP Editor
            {
                state = HouseControllerState.BuildingGift;
            }
            else if (Transition.IsPlayingCloudsTransition() || BkBasket.Inst.IsOpenOrAskedToOpen())
            {
                return;
            }
            else
            {
                BkBasket.Inst.AskToOpen();

                HouseElementDeal deal = progression.GetElementDeal(elementDealIndex);
                deal.m_DealerCostPosition = house.Mole.DealCostPosition;
                deal.dealManager = new HouseElementDealManager(BuildingHouseElementDealConcluded, this);

                BkBasket.Inst.SetCurrentModel(deal.m_ModelNameCost);

                BkBasket.VisuMode visuMode = BasketProgression.ComputeBasketVisuMode();
                BkBasket.Inst.OpenForSubstraction(visuMode, BkBasket.GuideMode.FullyGuided, deal);

                CleanBubbles();
            }
        }

        #endregion

        /// <summary>
        /// Editor shortcut that ends the gift build early.
        /// </summary>
        private void OnClicked_FinishBuildingGift(Utilities.Touchable touchable)
        {
            house.Mole.GetComponent<Utilities.Touchable>().OnTouchUpEvent -= OnClicked_FinishBuildingGift;
            state = HouseControllerState.WaitForOpeningGift;
        }

        #region Open gift

        /// <summary>
        /// Unhooked first, so one tap opens one gift. The normal path runs GiftAnimation on
        /// HouseProgressionManager because this class is not a MonoBehaviour and cannot start
        /// coroutines itself.
        /// </summary>
        private void OnClicked_OpenHouseElementGift(Utilities.Touchable touchable)
        {
            house.Mole.GetComponent<Utilities.Touchable>().OnTouchUpEvent -= OnClicked_OpenHouseElementGift;

            if (ScTreasure.Inst.IsModeEditorOrVALROVIA() && Input.GetKey(KeyCode.LeftControl)) // TEMP Editor
            {
                // The shortcut skips the animation but still advances the index before
                // OpeningGift, so the index minus one lookups there stay valid.
                elementDealIndex++;
                state = HouseControllerState.OpeningGift;
            }
            else
            {
                house.Mole.State = HouseMoleState.Closed;
                HouseProgressionManager.Inst.StartCoroutine(GiftAnimation());
            }
        }

        /// <summary>
        /// Flies a copy of the mole's present to the element being bought and bursts it, then
        /// advances elementDealIndex and enters OpeningGift. The copy is destroyed after its cloud
        /// particles finish.
        /// </summary>
        IEnumerator GiftAnimation()
        {
            house.Mole.State = HouseMoleState.Closed;
            if (house.HouseState == HouseState.Closed)
            {
                house.HouseState = HouseState.Open;
            }
            yield return new WaitForSeconds(0.5f); //important for scale calculation

            SoundMgr.PlaySoundOnCam("Sound/PackerCreateTen");
            
            // Waits for the mole to raise pushPresent, then clears it so the next gift waits
            // again.
            yield return new WaitWhile(() => !house.Mole.pushPresent);        
            house.Mole.pushPresent = false;

            GameObject original = house.Mole.Present;
            var presentClone = GameObject.Instantiate(original);
            presentClone.gameObject.SetActive(true);
            // The index is not yet incremented, so this is the deal being opened.
            var HEDeal = progression.GetElementDeal(elementDealIndex);

            HouseElement element = house.GetElement(HEDeal.m_HouseElementName);

            Vector3 presentScale = house.Mole.Present.transform.lossyScale;
            Vector3 parentlossyScale = element.transform.parent.lossyScale;

            // Local scale that keeps the present's world size under the element's parent: a world
            // scale of 2 under a parent of 0.5 gives a local scale of 4.
            Vector3 localScale = new Vector3(presentScale.x / parentlossyScale.x, presentScale.y / parentlossyScale.y, presentScale.z / parentlossyScale.z);

            presentClone.transform.parent = element.transform.parent;
            presentClone.transform.localScale = localScale;
            presentClone.transform.position = original.transform.position;

            Vector3 pos = presentClone.transform.localPosition;
            pos.z = element.transform.localPosition.z;

            Transform tmp = presentClone.transform;
            Vector3 v1 = presentClone.transform.localPosition;
            Vector3 v3 = element.transform.localPosition;

            Vector3 v2 = new Vector3();
            // The control point lands at the x midpoint either way. With v1.x 4 and v3.x 0, dist
            // is 4, sign is 1 and v2.x is 2; with v1.x 0 and v3.x 4, sign is -1 and v2.x is still
            // 2. Its y is 2 to 3 units above the higher endpoint, and all three points are moved
            // by -3 in z.
            float dist = v3.x - v1.x;
            float sign = (v3.x < v1.x) ? 1 : -1;
            dist = Mathf.Abs(dist);
            v1.z = v1.z - 3;
            v3.z = v3.z - 3;
            v2.x = (v3.x + (sign * dist / 2));
            v2.y = Mathf.Max(v1.y, v3.y) + UnityEngine.Random.Range(2f, 3f);
            v2.z = v3.z;

            tmp.localPosition = v1;

            presentClone.layer = LayerMask.NameToLayer("Default");

            SoundMgr.PlaySoundOnCam("Sound/MoveDecor#01");
            // The first leg, to the peak, runs without being awaited, while the second leg, to the
            // element, is awaited.
            HouseProgressionManager.Inst.StartCoroutine(AnimationUtils.Move(tmp, v1, v2, 0.5f, Equations.CubicEaseOut, Equations.ExpoEaseOut));

            yield return HouseProgressionManager.Inst.StartCoroutine(AnimationUtils.Move(0.45f, tmp, v2, v3,
                0.5f, Equations.BackEaseOut, Equations.CubicEaseOut, false, true));
            //goes through a curve
            presentClone.transform.Find("Clouds").GetComponent<ParticleSystem>().Play();
            // The sprite is hidden while the clouds keep playing, so the present appears to burst.
            presentClone.GetComponent<SpriteRenderer>().enabled = false;
            yield return new WaitForSeconds(0.3f);

            SoundMgr.PlaySoundOnCam("Sound/GiftOpening");
            // when present is opened, add new gift and change state, present and cloud animations still playing
            elementDealIndex++;
            state = HouseControllerState.OpeningGift;
            // Keeps the clone for one particle lifetime plus 0.5 s so the clouds finish before it
            // is destroyed.
            yield return new WaitForSeconds(presentClone.transform.Find("Clouds").GetComponent<ParticleSystem>().startLifetime + 0.5f);
            GameObject.Destroy(presentClone);
        }

        #endregion
        #endregion

        #region Animation

        /// <summary>
        /// Unhooks both gift-opening tap handlers when house, generator, mole and gift all exist,
        /// and resets moleListener so WaitForOpeningGift can hook again.
        /// </summary>
        private void CleanListeners()
        {
            if (house && house.Generator && house.Mole && house.Generator.Gift)
            {
                house.Generator.Gift.OnTouchUpEvent -= OnClicked_OpenHouseGift;
                house.Mole.GetComponent<Utilities.Touchable>().OnTouchUpEvent -= OnClicked_OpenHouseElementGift;
            }
            moleListener = false;
            giftListener = false;
        }

        #endregion

        #region Bubble

        /// <summary>
        /// The house bubble is parented to the building state's container and reset to its origin.
        /// Always-on-screen starts off, and LateUpdate turns it on.
        /// </summary>
        private MarketBubble CreateBubble(HouseDeal deal)
        {
            MarketBubble bubble = MarketBubbleManager.Inst.CreateBubbleIntIcon(deal.m_Cost, deal.m_ModelNameCost, OnClicked_StartBuildingHouse, house.Generator.transform.Find("States/WaitingForBuilding/BubbleContainer"));
            bubble.m_BubbleAlwaysOnScreen = false;
            bubble.transform.localPosition = new Vector3();

            houseDealBubble = bubble;
            return bubble;
        }

        private MarketBubble CreateBubble(HouseElementDeal deal)
        {
            MarketBubble bubble = MarketBubbleManager.Inst.CreateBubbleIntIcon(deal.m_Cost, deal.m_ModelNameCost, OnClicked_StartBuildingGift, house.Mole.BubbleContainer);
            bubble.m_BubbleAlwaysOnScreen = false;
            bubble.transform.localPosition = new Vector3();

            houseElementDealBubble = bubble;
            return bubble;
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame; after that the fields read as false, so
        /// UpdateDealPossible and LateUpdate skip them.
        /// </summary>
        private void CleanBubbles()
        {
            if (houseDealBubble)
            {
                GameObject.Destroy(houseDealBubble.gameObject);
            }
            if (houseElementDealBubble)
            {
                GameObject.Destroy(houseElementDealBubble.gameObject);
            }
        }

        /// <summary>
        /// Refreshes each live bubble's affordability on every Update.
        /// </summary>
        private void UpdateDealPossible()
        {
            if (houseDealBubble)
            {
                houseDealBubble.SetDealPossible(IsHouseDealPossible());
            }

            if (houseElementDealBubble)
            {
                houseElementDealBubble.SetDealPossible(IsHouseElementDealPossible());
            }
        }

        /// <summary>
        /// True when the counter holds at least the cost: 12 held against a cost of 10 is possible,
        /// 9 is not.
        /// </summary>
        private bool IsHouseDealPossible()
        {
            return BkCounterMgr.Inst.GetCounter(progression.houseDeal.m_ModelNameCost).GetNb() >= progression.houseDeal.m_Cost;
        }

        /// <summary>
        /// Reads the deal at elementDealIndex, the same deal the gift bubble was created for.
        /// </summary>
        private bool IsHouseElementDealPossible()
        {
            HouseElementDeal deal = progression.GetElementDeal(elementDealIndex);
            return BkCounterMgr.Inst.GetCounter(deal.m_ModelNameCost).GetNb() >= deal.m_Cost;
        }

        #endregion

        #region LateUpdate

        /// <summary>
        /// Turns on always-on-screen for existing bubbles after the frame that created them with it
        /// off.
        /// </summary>
        public void LateUpdate()
        {
            if (houseDealBubble)
            {
                houseDealBubble.m_BubbleAlwaysOnScreen = true;
            }
            if (houseElementDealBubble)
            {
                houseElementDealBubble.m_BubbleAlwaysOnScreen = true;
            }
        }

        #endregion

        /// <summary>
        /// Forces the map button hidden on every frame until duration seconds pass; the local
        /// elapsed shadows the field, so controller timing is untouched.
        /// </summary>
        public IEnumerator HideButtons(float duration)
        {
            float elapsed = 0.0f;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                ButGoToMap.SetVisible(false);
                yield return null;
            }
        }
    }
}
