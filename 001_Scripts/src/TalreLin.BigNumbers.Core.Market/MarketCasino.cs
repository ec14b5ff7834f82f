/*
 * Runs a pay-to-spin roulette stand on top of MarketShop, as a three-state machine (Closed, Open,
 * Turning) driven from Update. A spin is paid through the bubble made in CreateBubble. Its PayOne
 * callback takes the cost from a counter, animates it, then validates the deal, which decrements
 * times. The Open state sees times fall and switches to Turning. Turning spins the wheel, eases it
 * onto a preselected slot, queues the reward items, then returns to Open, or to Closed once times
 * reaches zero. Closed shows a recharge gauge and reopens with times refilled to timesMax, and
 * UpdateStateStart applies each state change once and resets the per-state clocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Gauge;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Maths;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace TalreLin.BigNumbers.Core.Market
{
    public class MarketCasino : MarketShop
    {
        /// <summary>
        /// Update compares this with stateOld, so the entry setup of a new state runs exactly once
        /// in UpdateStateStart.
        /// </summary>
        [SerializeField] private CasinoState state = CasinoState.Open;
        [SerializeField] private CasinoState stateOld;

        [SerializeField] private Animator animator;
        [SerializeField] private SpriteAnimation noom;

        [SerializeField] private float rouletteSpeed = 100;
        /// <summary>
        /// The value -1 means the wheel angle at the start of the settle phase has not yet been
        /// captured for the current spin.
        /// </summary>
        private float rouletteAngleBeforeDecisiveMoment = -1;

        [SerializeField] private TextMesh textMesh;
        [SerializeField] private int timesMax = 10;
        /// <summary>
        /// It starts at -1, below any non-negative times, so the Open state's times &lt; timesOld
        /// check cannot start a spin before UpdateTimes records a real value.
        /// </summary>
        private int timesOld = -1;

        [SerializeField] private float timesChargingDuration = 10;
        /// <summary>
        /// Game-logic time since the current state began. LogicUpdate feeds it and UpdateStateStart
        /// clears it. It drives the gauge percent and the bubble delay, while casinoStateElapsed
        /// counts frame time.
        /// </summary>
        private TimeSpan casinoStateTimeSpan = new TimeSpan(0);

        [FormerlySerializedAs("gauge")] [SerializeField]
        private AutoGauge autoGauge;


        [SerializeField] private Transform roulette;
        [SerializeField] private List<MarketCasinoRouletteItem> rouletteItems;
        private float rouletteSpeedAnimated;
        private float rouletteAngle;
        private MarketCasinoRouletteItem rouletteChosenItem;
        private float rouletteElapsed;
        /// <summary>
        /// Remaining paid spins. Validating a deal decrements it, and the Closed state refills it
        /// to timesMax.
        /// </summary>
        [SerializeField] private int times;
        private float casinoStateElapsed = 0;
        private bool basketClosed;

        /// <summary>
        /// Set in CreateBubble and read later by PayOne, so PayOne charges the deal the bubble was
        /// built for.
        /// </summary>
        private MarketDeal deal;

        public override void Start()
        {
            base.Start();


            // A list filled in the inspector is kept; otherwise every roulette item in the
            // children, inactive ones included, is collected. Their order fixes which slot index
            // maps to which wheel angle.
            rouletteItems = rouletteItems.Count > 0
                ? rouletteItems
                : GetComponentsInChildren<MarketCasinoRouletteItem>(true).ToList();
        }

        public override void Update()
        {
            base.Update();
            // This runs before UpdateState, so a state set in the previous frame gets its entry
            // setup before its per-frame logic runs.
            if (state != stateOld)
            {
                UpdateStateStart();
            }

            UpdateState();
            UpdateBubbleState();

            UpdateCountersVisibility();
        }

        private void UpdateCountersVisibility()
        {
            // The three counters are forced visible on every frame while the basket is neither
            // open nor closing.
            if (BkBasket.Inst.m_IsOpen == false && BkBasket.Inst.m_IsClosing == false)
            {
                BkCounterMgr.Inst.SetCounterVisible(Model.Apple, true);
                BkCounterMgr.Inst.SetCounterVisible(Model.Coin, true);
                BkCounterMgr.Inst.SetCounterVisible(Model.Gold, true);
            }
        }

        public override void LogicUpdate(TimeSpan _TS)
        {
            base.LogicUpdate(_TS);
            casinoStateTimeSpan += _TS;
        }

        private void UpdateStateStart()
        {
            // Both clocks restart, so every state measures its time from its own entry.
            casinoStateTimeSpan = new TimeSpan(0);
            casinoStateElapsed = 0;
            switch (state)
            {
                case CasinoState.Closed:
                    animator.SetBool("Open", false);
                    break;
                case CasinoState.Open:
                    animator.SetBool("Open", true);

                    autoGauge.gameObject.SetActive(false);
                    break;
                case CasinoState.Turning:

                    autoGauge.gameObject.SetActive(false);
                    // With 8 items this gives 45 degrees per slot.
                    float anglePerItem = 360f / rouletteItems.Count;
                    int index = 0;

                    // A first paid spin from a full count takes times from timesMax to timesMax -
                    // 1 (10 to 9 with timesMax 10), so that spin is steered to the first item
                    // flagged BigWin.
                    if (times == timesMax - 1)
                    {
                        rouletteChosenItem = rouletteItems.Find((r) => r.BigWin == true);
                        for (int i = 0; i < rouletteItems.Count; i++)
                        {
                            if (rouletteItems[i] == rouletteChosenItem)
                            {
                                index = i;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // On every other spin, each slot, the BigWin one included, is equally
                        // likely.
                        index = Random.Range(0, rouletteItems.Count);
                        rouletteChosenItem = rouletteItems[index];
                    }

                    // The target is the centre of the chosen slot: index 2 of 8 gives 2 * 45 +
                    // 22.5 = 112.5 degrees.
                    rouletteAngle = index * anglePerItem + anglePerItem / 2;

                    rouletteSpeedAnimated = rouletteSpeed;
                    // Resetting the sentinel and the timer makes each spin capture its own settle
                    // start angle.
                    rouletteAngleBeforeDecisiveMoment = -1;
                    rouletteElapsed = 0;


                    break;
            }

            stateOld = state;
        }

        private void UpdateState()
        {
            // Frame time in seconds since the state was entered. It is the clock for reopening and
            // for the gauge delay.
            casinoStateElapsed += Time.deltaTime;
            float timerCharging;
            float rouletteTimerTurning;
            switch (state)
            {
                case CasinoState.Closed:
                    // The gauge stays hidden for the first 4 seconds of frame time after closing.
                    if (casinoStateElapsed > 4)
                    {
                        autoGauge.gameObject.SetActive(true);
                    }


                    // time charging
                    timerCharging = (float)casinoStateTimeSpan.TotalSeconds / timesChargingDuration;
                    // The charge is a fraction of logic time clamped to 0..1; for example, 5 s of
                    // a 10 s duration gives 0.5.
                    timerCharging = Mathf.Min(timerCharging, 1.0f);
                    timerCharging = Mathf.Max(timerCharging, 0);
                    // In this mode the recharge is fixed at 10 seconds instead of
                    // timesChargingDuration. In both branches, reopening uses frame time and
                    // refills times.
                    if (ScTreasure.Inst.IsModeEditorOrVALROVIA())
                    {
                        if (casinoStateElapsed > 10)
                        {
                            times = timesMax;
                            state = CasinoState.Open;
                        }

                        // These are the remaining seconds shown on the gauge, clamped to 0..10.
                        rouletteTimerTurning = 10 - casinoStateElapsed;
                        rouletteTimerTurning = Mathf.Min(rouletteTimerTurning, 10);
                        rouletteTimerTurning = Mathf.Max(rouletteTimerTurning, 0);
                    }

                    else
                    {
                        if (casinoStateElapsed > timesChargingDuration)
                        {
                            times = timesMax;
                            state = CasinoState.Open;
                        }

                        rouletteTimerTurning = timesChargingDuration - casinoStateElapsed;
                        rouletteTimerTurning = Mathf.Min(rouletteTimerTurning, timesChargingDuration);
                        rouletteTimerTurning = Mathf.Max(rouletteTimerTurning, 0);
                    }

                    // The percent follows logic time, while the countdown follows frame time.
                    autoGauge.SetPercent(timerCharging);
                    autoGauge.SetTimer(rouletteTimerTurning);

                    break;
                case CasinoState.Open:
                    // A drop in times means a deal was validated since the last check, which
                    // starts a spin. UpdateTimes then syncs timesOld in the same frame, so one
                    // payment starts one spin.
                    if (times < timesOld)
                    {
                        state = CasinoState.Turning;
                    }

                    if (times != timesOld)
                    {
                        UpdateTimes();
                    }

                    break;
                case CasinoState.Turning:
                    rouletteElapsed += Time.deltaTime;


                    // Phase 1, the first 3 s, is a free spin. The wheel rotates by the current
                    // speed each frame, and BackEaseIn eases the speed from rouletteSpeed by a
                    // change of -90 over 3 s.
                    if (rouletteElapsed < 3)
                    {
                        roulette.Rotate(new Vector3(0, 0, rouletteSpeedAnimated));
                        rouletteSpeedAnimated = InterpolateFct.Interpol(InterpolateFct.Equations.BackEaseIn,
                            rouletteElapsed, rouletteSpeed, -90, 3);
                    }
                    else if (rouletteElapsed > 3 && rouletteElapsed <= 6)
                    {
                        // In phase 2, from 3 to 6 s, the start angle is captured once. If it is
                        // past the target, 360 is added so the ElasticEaseOut tween moves forward,
                        // for example from 300 to 112.5 + 360 = 472.5.
                        if (rouletteAngleBeforeDecisiveMoment == -1)
                        {
                            rouletteAngleBeforeDecisiveMoment = roulette.localEulerAngles.z;
                            if (rouletteAngleBeforeDecisiveMoment > rouletteAngle)
                            {
                                rouletteAngle += 360;
                            }
                        }

                        roulette.localEulerAngles = new Vector3(0,
                            0,
                            InterpolateFct.Interpol(InterpolateFct.Equations.ElasticEaseOut, rouletteElapsed - 3,
                                rouletteAngleBeforeDecisiveMoment,
                                rouletteAngle - rouletteAngleBeforeDecisiveMoment, 3));
                    }
                    else
                    {
                        // Phase 3 queues the reward spawning on the shared action manager instead
                        // of running it here. The state leaves Turning in the same frame, so this
                        // branch runs once per spin.
                        ActionDelegate actionGive = new ActionDelegate();
                        actionGive.StartActionEvent += () =>
                        {
                            float j = 0;
                            // j grows by 0.1 to 0.3 s per item across all gains, so the sounds and
                            // flights of every spawned item are staggered.
                            for (int i = 0; i < rouletteChosenItem.Gains.Count; i++)
                            {
                                MarketCasinoRouletteItem.Gain gain = rouletteChosenItem.Gains[i];

                                // Unity's integer Random.Range excludes the maximum, so the count
                                // runs from AmountMin to AmountMax - 1.
                                int randomAmount = Random.Range(gain.AmountMin, gain.AmountMax);
                                for (int n = 0; n < randomAmount; n++)
                                {
                                    // Each item starts at the dealer, parented under the cost
                                    // position's parent, with physics off, flagged as in the
                                    // basket and inactive.
                                    ItemBase item =
                                        (ModelBank.GetModel(gain.ModelName)).CreateItem(
                                            m_DealerCostPosition.gameObject.transform.parent.gameObject,
                                            m_DealerPosition.position,
                                            0, ItemBase.ModelType.Positiv);

                                    item.transform.localPosition = m_DealerPosition.localPosition;
                                    item.ActivatePhysic(false);
                                    item.SetIsInBasket(true);
                                    item.gameObject.SetActive(false);
                                    j += Random.Range(0.1f, 0.3f);
                                    ScTreasure.Inst.StartCoroutine(
                                        AnimationUtils.PlaySoundDelayed(j, "Sound/MoveToCounter3", 0.6f));

                                    Vector3 origin = m_DealerPosition.localPosition;
                                    Vector3 to = m_DealerGainPosition.localPosition;

                                    // The landing x is shifted at random by up to one unit either
                                    // side.
                                    to.x += Random.Range(-1, 1f);

                                    Vector3 middlePosition = to;
                                    float diffX = to.x - origin.x;
                                    // side points from the target back toward the origin, so the
                                    // arc's peak sits halfway across. For example, origin x 0 and
                                    // target x 4 give side -1, diffX 4 and middle x 2.
                                    float side = to.x < origin.x ? 1 : -1;
                                    diffX = Mathf.Abs(diffX);

                                    middlePosition.x = to.x + side * diffX / 2;
                                    // The peak is 2 to 3 units above the dealer.
                                    middlePosition.y = m_DealerPosition.localPosition.y + Random.Range(2f, 3f);

                                    ScTreasure.Inst.StartCoroutine(
                                        AnimationUtils.Move(j, item.transform, origin, middlePosition, 0.3f,
                                            InterpolateFct.Equations.CubicEaseOut,
                                            InterpolateFct.Equations.ExpoEaseOut));
                                    // The second leg starts 0.5 s after the 0.3 s first leg, which
                                    // leaves a 0.2 s hold at the peak, then drops over 0.7 s with
                                    // a bounce.
                                    ScTreasure.Inst.StartCoroutine(
                                        AnimationUtils.Move(j + 0.5f, item.transform, middlePosition, to, 0.7f,
                                            InterpolateFct.Equations.CubicEaseOut,
                                            InterpolateFct.Equations.BounceEaseOut));


                                    // Spawned items are collected by tapping them.
                                    item.OnTouchUpEvent += ItemGainedClicked;
                                }
                            }
                        };

                        ScTreasure.Inst.actionManager.Add(actionGive);

                        // With no spins left the stand closes to recharge; otherwise it waits for
                        // the next payment.
                        if (times <= 0)
                        {
                            state = CasinoState.Closed;
                        }
                        else
                        {
                            state = CasinoState.Open;
                        }
                    }


                    break;
            }
        }


        private void UpdateTimes()
        {
            // Besides refreshing the text, this records timesOld, which the Open state compares
            // against.
            StartCoroutine(TimesAnimation());
            textMesh.text = times.ToString();
            timesOld = times;
        }


        private void UpdateBubbleState()
        {
            switch (state)
            {
                case CasinoState.Closed:
                    SetBubbleVisible(false);
                    break;
                case CasinoState.Open:
                    // The bubble appears only after 2 s of logic time in Open.
                    if (casinoStateTimeSpan.TotalSeconds < 2)
                    {
                        SetBubbleVisible(false);
                    }
                    else
                    {
                        SetBubbleVisible(true);
                    }

                    break;
                case CasinoState.Turning:
                    SetBubbleVisible(false);
                    break;
            }
        }

        private void SetBubbleVisible(bool visible)
        {
            // Only the first bubble slot is managed, and only when it exists.
            if (m_ABubble != null && m_ABubble.Length > 0 && m_ABubble[0] != null)
            {
                MarketBubble bubble = m_ABubble[0];

                // SetActive is called only when the active state actually differs.
                if (visible == true && bubble.gameObject.activeInHierarchy == false)
                {
                    bubble.gameObject.SetActive(visible);
                }
                else if (visible == false && bubble.gameObject.activeInHierarchy == true)
                {
                    bubble.gameObject.SetActive(visible);
                }
            }
        }


        public void OnEnable()
        {
            // Enabling the object syncs the displayed count and timesOld.
            UpdateTimes();
        }


        private IEnumerator TimesAnimation()
        {
            // Frame 1 is held with the text hidden for one second; then frame 0 and the text
            // return.
            noom.Frame = 1;

            textMesh.gameObject.SetActive(false);

            yield return new WaitForSeconds(1);
            noom.Frame = 0;
            textMesh.gameObject.SetActive(true);
        }

        protected override void CreateBubble(int which)
        {
            // A bubble is created only for an empty slot, while the logic is opened and the basket
            // is closed. Creating it also sets the basket's current model to the cost model.
            if (m_Logic.m_State == GeneratorBase.State.Opened && m_ABubble[which] == null &&
                !BkBasket.Inst.IsOpen())
            {
                deal = dealManager.GetCurrentDeal(which);
                BkBasket.Inst.SetCurrentModel(deal.m_ModelNameCost);
                m_ABubble[which] = MarketBubbleManager.Inst.CreateBubbleIntIconIcon(deal.m_Cost, deal.m_ModelNameCost,
                    MarketBubbleManager.IconEnum.Alea, PayOne);
                m_ABubble[which].transform.parent = transform;
                m_ABubble[which].transform.localPosition = m_ABubblePos[which];
                m_ABubble[which].name = "Bubble" + which;
            }
        }

        private void PayOne()
        {
            BkCounter counter = BkCounterMgr.Inst.GetCounter(deal.m_ModelNameCost);
            // Without enough of the cost model nothing happens. Otherwise the full cost is
            // deducted at once, before any animation.
            if (counter.GetNb() >= deal.m_Cost)
            {
                counter.AddNb(-deal.m_Cost);
                ActionSerie actionSerie = new ActionSerie();
                ActionParallel actionParallel = new ActionParallel();

                // At most 9 items are animated; a cost of 25 shows 9 while deducting 25.
                int nbVisible = deal.m_Cost > 9 ? 9 : deal.m_Cost;
                for (int i = 0; i < nbVisible; i++)
                {
                    ActionSerie itemSerie = new ActionSerie();
                    // Each item waits 0 to 0.2 s and then flies from the counter. All items run in
                    // parallel, and validation follows only after they finish.
                    itemSerie.AddAction(new ActionWait(Random.Range(0f, 0.2f)));
                    ActionComeFromCounter comeFromCounter =
                        new ActionComeFromCounter(m_DealerCostPosition.gameObject, deal.m_ModelNameCost);
                    itemSerie.AddAction(comeFromCounter);
                    actionParallel.AddAction(itemSerie);
                }

                actionSerie.AddAction(actionParallel);

                ActionDelegate actionValidate = new ActionDelegate();
                actionValidate.StartActionEvent += () => { DealHasBeenValidated(); };
                actionSerie.AddAction(actionValidate);

                MActionManager.Add(actionSerie);
            }
        }

        public override void DealHasBeenValidated()
        {
            base.DealHasBeenValidated();
            // The Open state detects this decrease and starts the spin.
            times--;
        }

        void ItemGainedClicked(Utilities.Touchable touchable)
        {
            // Only reward items spawned in UpdateState have this handler. Each is sent to the
            // basket and unsubscribed, so it is handled once.
            ItemBase item_base = touchable as ItemBase;
            item_base.SendToBasket();
            item_base.OnTouchUpEvent -= ItemGainedClicked;
        }
    }
}
