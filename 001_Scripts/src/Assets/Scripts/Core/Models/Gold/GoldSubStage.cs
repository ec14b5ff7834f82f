/*
 * Runs a mining sub-stage as a state machine: Digging lasts until every gold item is gone,
 * WaitingForDiggingDoor shows a price bubble, DiggingDoor is a timed dig with a gauge,
 * WaitingForDescend waits for a tap on the miner, and Descending makes the rocks disappear. Each
 * frame Update runs entry logic once per state change, then the state's own logic, then refreshes
 * the bubble. Elapsed time only grows through LogicUpdate and is reset on each state entry.
 * InitializeElements must set counts, cost and duration before a state that calls GenerateElements
 * is entered.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Gold
{
    public class GoldSubStage : MonoBehaviour
    {
        /// <summary>
        /// stateOld holds the state whose entry logic last ran; a difference between the two
        /// triggers UpdateStateStart.
        /// </summary>
        [SerializeField] private GoldSubStageState state;
        [SerializeField] private GoldSubStageState stateOld;
        [SerializeField] private TimeSpan stateTimeSpan;
        [SerializeField] private int nbGolds;
        [SerializeField] private int nbRocks;
        [SerializeField] private int diggingDoorCost;
        [SerializeField] private Model diggingDoorCostModel;
        [SerializeField] private int diggingDoorDuration;
        [SerializeField] private List<GoldItem> goldItems;
        [SerializeField] private List<GoldDigRock> goldDigRocks;
        [SerializeField] private List<GoldDecorElement> goldDecorElements;
        [SerializeField] private GoldMiner miner;
        [SerializeField] private Transform door;
        [SerializeField] private Transform elements;
		/// <summary>
		/// Bounds of the area where gold items and dig rocks are scattered.
		/// </summary>
		[SerializeField] private float XMin = -4;
        [SerializeField] private float XMax = 4;
        [SerializeField] private float YMin = -3;
        [SerializeField] private float YMax = 3;

        public List<GoldItem> GoldItems
        {
            get
            {
                return goldItems;
            }
        }

        ///////////////////////////////////////////////
        // ACCESSORS
        ///////////////////////////////////////////////
        
        public List<GoldDigRock> GoldDigRocks
        {
            get
            {
                return goldDigRocks;
            }
        }

        public GoldMiner Miner
        {
            get
            {
                return miner;
            }
        }

        public GoldSubStageState State {
			get {
                return this.state;
			}
			set {
                this.state = value;
			}
		}

		public TimeSpan StateTimeSpan {
			get {
                return this.stateTimeSpan;
			}
			set {
                this.stateTimeSpan = value;
			}
		}

		///////////////////////////////////////////////
		// MONOBEHAVIOUR
		///////////////////////////////////////////////

        public void Start()
        {
			// Lists filled in the inspector are kept; empty ones are filled from child components.
			// The same applies to the miner, door and elements references below.
			goldItems = goldItems.Count > 0 ? goldItems : GetComponentsInChildren<GoldItem>().ToList();
			goldDigRocks = goldDigRocks.Count > 0 ? goldDigRocks : GetComponentsInChildren<GoldDigRock>().ToList();
			goldDecorElements = goldDecorElements.Count > 0 ? goldDecorElements : GetComponentsInChildren<GoldDecorElement>().ToList();
            miner = miner ? miner : GetComponentInChildren<GoldMiner>();
            door = door ? door : transform.Find("Foreground/Door");
            // After these lookups Start rolls decor counts by flooring Random.Range: 4f to 7.49f
            // gives 4 to 7 rocks, 2f to 3.49f gives 2 or 3 torches, and 2f to 5.49f gives 2 to 5
            // beams and double beams.
            elements = elements ? elements : transform.Find("Elements");

            // Generate decor elements
            GenerateDecorElements(
                nbRocks: Mathf.FloorToInt(UnityEngine.Random.Range(4f, 7.49f)),
                nbTorchs: Mathf.FloorToInt(UnityEngine.Random.Range(2f, 3.49f)),
                nbBeams: Mathf.FloorToInt(UnityEngine.Random.Range(2f, 5.49f)),
                nbDoubleBeams: Mathf.FloorToInt(UnityEngine.Random.Range(2f, 5.49f))
            );

            // Start action manager
            actionManager.Start();
        }

        /// <summary>
        /// Entry logic runs before per-state logic, so a state set during the previous frame is set
        /// up before its transition checks run.
        /// </summary>
        public void Update()
        {
            // Check state init
            if (state != stateOld)
            {
                UpdateStateStart();
            }

            // State
            UpdateState();

            // Bubble
            UpdateBubble();
        }

        ///////////////////////////////////////////////
        // STATE
        ///////////////////////////////////////////////
        
        private ActionManager actionManager = new ActionManager();

        ///////////////////////////////////////////////
        // UPDATE
        ///////////////////////////////////////////////
        
        public void UpdateStateStart()
        {
			// Drops destroyed items first, so entry logic sees only live objects.
			UpdateElements();

            // Entry resets the state's timer; the overload with ticks overwrites it afterwards.
            stateTimeSpan = new TimeSpan(0);
            switch (state)
            {
                case GoldSubStageState.None:
                    // Bubble
                    DiggingDoorDeal_BubbleDestroy();

                    // Door
                    door.gameObject.SetActive(true);

                    // Miner
                    miner.State = GoldMinerState.None;
                    break;
                case GoldSubStageState.Digging:
                    // Only the gold counter and the counter of the door's cost model are left
                    // visible.
                    BkCounterMgr.Inst.HideAlmostAllCounters();
                    BkCounterMgr.Inst.SetCounterVisible(Model.Gold, true);
                    BkCounterMgr.Inst.SetCounterVisible(diggingDoorCostModel, true);

                    // Generate elements
                    if (!populated)
                    {
                        // The populated flag keeps a re-entered state from spawning a second set
                        // of gold and rocks; CleanElements clears it.
                        GenerateElements();
                    }

                    // Bubble
                    DiggingDoorDeal_BubbleDestroy();

                    // Door
                    door.gameObject.SetActive(true);

                    // Miner
                    miner.State = GoldMinerState.None;
                    break;
                // Creates a bubble whose callback tries to pay, and also lets a tap on the miner
                // try to pay.
                case GoldSubStageState.WaitingForDiggingDoor:
                    BkCounterMgr.Inst.HideAlmostAllCounters();
                    BkCounterMgr.Inst.SetCounterVisible(Model.Gold, true);
                    BkCounterMgr.Inst.SetCounterVisible(diggingDoorCostModel, true);

                    // Generate elements
                    if (!populated)
                    {
                        GenerateElements();
                    }

                    // Bubble
                    DiggingDoorDeal_BubbleCreate(DiggingDoorDeal_Make);

                    // Input on miner
                    miner.GetComponent<Touchable>().OnTouchUpEvent += DiggingDoorDeal_MakeFromMiner;
                    
                    // Door
                    door.gameObject.SetActive(true);

                    // Miner
                    miner.State = GoldMinerState.Idle;
                    break;
                // The miner digs while UpdateState fills its gauge from the state timer.
                case GoldSubStageState.DiggingDoor:
                    BkCounterMgr.Inst.HideAlmostAllCounters();
                    BkCounterMgr.Inst.SetCounterVisible(Model.Gold, true);
                    BkCounterMgr.Inst.SetCounterVisible(diggingDoorCostModel, true);

                    // Generate elements
                    if (!populated)
                    {
                        GenerateElements();
                    }

                    // Bubble
                    DiggingDoorDeal_BubbleDestroy();

                    // Door
                    door.gameObject.SetActive(true);

                    // Miner
                    miner.State = GoldMinerState.Digging;
                    break;
                // Door hidden; a tap on the miner then switches to Descending.
                case GoldSubStageState.WaitingForDescend:
                    BkCounterMgr.Inst.HideAlmostAllCounters();
                    BkCounterMgr.Inst.SetCounterVisible(Model.Gold, true);

                    // Generate elements
                    if (!populated)
                    {
                        GenerateElements();
                    }

                    // Bubble
                    DiggingDoorDeal_BubbleDestroy();

                    // Door
                    door.gameObject.SetActive(false);

                    // Miner
                    miner.State = GoldMinerState.LookingDown;
                    miner.GetComponent<Touchable>().OnTouchUpEvent += OnMinerClicked_Descend;

                    // Audio
                    SoundMgr.PlaySoundOnCam("Sound/Characters/NOOM 03_REAC 02", _volume: 0.4f);
                    break;
                // No populated check here, so nothing new is spawned.
                case GoldSubStageState.Descending:
                    BkCounterMgr.Inst.HideAlmostAllCounters();
                    
                    // Audio
                    SoundMgr.PlaySoundOnCam("Sound/Characters/NOOM 03_REAC 02", _volume: 0.4f);

                    // Rocks
                    goldDigRocks.ForEach(r => r.StartDisappear());

                    // Bubble
                    DiggingDoorDeal_BubbleDestroy();
                    
                    // Door
                    door.gameObject.SetActive(false);

                    // Miner
                    miner.State = GoldMinerState.LookingDown;
                    break;
            }

            // Update checker
            stateOld = state;
        }

        /// <summary>
        /// Sets the state, runs entry logic, then restores the timer from ticks; this order matters
        /// because entry logic resets the timer to zero. One second is 10,000,000 ticks.
        /// </summary>
        public void UpdateStateStart(GoldSubStageState state, float ticks)
        {
            this.state = state;

            UpdateStateStart();

            stateTimeSpan = TimeSpan.FromTicks((long)ticks);
        }

        /// <summary>
        /// Checks the state's exit condition, then advances the queued actions, such as the payment
        /// animation.
        /// </summary>
        public void UpdateState()
        {
			UpdateElements();

            // Update
            switch (state)
            {
                // Destroyed gold items are pruned by UpdateElements, so the count reaches zero
                // once every item is gone.
                case GoldSubStageState.Digging:
                    // Pass to next state
                    if (goldItems.Count == 0)
                    {
                        state = GoldSubStageState.WaitingForDiggingDoor;
                    }
                    break;
                case GoldSubStageState.WaitingForDiggingDoor:
                    // Pass to next state
                    if (paid && actionManager.GetNbAction() == 0)
                    {
                        state = GoldSubStageState.DiggingDoor;
                    }
                    break;
                case GoldSubStageState.DiggingDoor:
                    // Miner
                    miner.SetGaugePercentage(Mathf.Clamp((float)stateTimeSpan.TotalSeconds / diggingDoorDuration, 0, 1));
                    miner.SetGaugeTime(Mathf.Clamp(diggingDoorDuration - ((float)stateTimeSpan.TotalSeconds), 0, diggingDoorDuration));

                    // Pass to next state
                    if (stateTimeSpan.TotalSeconds > diggingDoorDuration)
                    {
                        state = GoldSubStageState.WaitingForDescend;
                    }
                    break;
                    
                // These states have no per-frame work; their transitions come from taps or from
                // outside.
                case GoldSubStageState.None :
                    break;
                case GoldSubStageState.WaitingForDescend :
                    break;
                case GoldSubStageState.Descending :
                    break;
            }

            // Blow of items
            actionManager.Update();
        }

        /// <summary>
        /// Destroyed Unity objects compare equal to null, so RemoveAll drops items that were
        /// destroyed elsewhere.
        /// </summary>
        private void UpdateElements()
        {
            if (goldItems.Count > 0)
            {
                goldItems.RemoveAll(i => i == null);
            }
            if (goldDigRocks.Count > 0)
            {
                goldDigRocks.RemoveAll(r => r == null);
            }
        }

        /// <summary>
        /// Updates the bubble only while one exists, telling it whether the counter can cover the
        /// cost.
        /// </summary>
        private void UpdateBubble()
        {
            if(bubble)
            {
                bubble.SetDealPossible(DiggingDoorDeal_IsPossible());
            }
        }

        ///////////////////////////////////////////////
        // LOGIC
        ///////////////////////////////////////////////

        public void LogicUpdate(TimeSpan timeSpan)
        {
            // The only place the state timer advances.
            stateTimeSpan += timeSpan;
        }

        ///////////////////////////////////////////////
        // GOLD
        ///////////////////////////////////////////////

        public void InitializeElements(int nbGold, int nbRock, int diggingDoorCost, Model diggingDoorCostModel, int diggingDoorDuration)
        {
            // Only stores the values; nothing is spawned until GenerateElements runs.
            this.nbGolds = nbGold;
            this.nbRocks = nbRock;
            this.diggingDoorCost = diggingDoorCost;
            this.diggingDoorCostModel = diggingDoorCostModel;
            this.diggingDoorDuration = diggingDoorDuration;
        }

        /// <summary>
        /// Builds new lists and spawns nbGolds gold items and nbRocks dig rocks under the elements
        /// transform, then marks the stage populated.
        /// </summary>
        public void GenerateElements()
        {
            // Gold items
            goldItems = new List<GoldItem>(nbGolds);
            for (int i = 0; i < nbGolds; i++)
            {
                
                // Gold is kept away from the edges: with the default bounds x falls in -2.5..2.5
                // and y in -1..2, at z -2. Physics is switched off on each item.
                Vector3 position = new Vector3(UnityEngine.Random.Range(XMin + 1.5f , XMax - 1.5f),
                    UnityEngine.Random.Range(YMin + 2, YMax - 1),
                    -2);

                var item = ModelBank.GetModel(Model.Gold).CreateItem(elements.gameObject, position, 0, ItemBase.ModelType.Positiv) as GoldItem;
                item.ActivatePhysic(false);
                goldItems.Add(item);
            }

            // Dig rock items
            goldDigRocks = new List<GoldDigRock>(nbRocks);
            for (int i = 0; i < nbRocks; i++)
            {
                // Rocks use the full area, with a z depth between -1.5 and -4.
                Vector3 position = new Vector3(
                    UnityEngine.Random.Range(XMin, XMax),
                    UnityEngine.Random.Range(YMin, YMax),
                    UnityEngine.Random.Range(-1.5f, -4f));

                GoldDigRock diggingRock = GoldDigRock.CreateInstance(elements.gameObject, position);
                goldDigRocks.Add(diggingRock);
            }

            // Say it's done
            populated = true;
        }

        /// <summary>
        /// Stores the configuration, then spawns it in one call.
        /// </summary>
        public void GenerateElements(int nbGold, int nbRock, int diggingDoorCost, Model diggingDoorCostModel, int diggingDoorDuration)
        {
            InitializeElements(nbGold, nbRock, diggingDoorCost, diggingDoorCostModel, diggingDoorDuration);
            GenerateElements();
        }

        /// <summary>
        /// Makes four passes over a reshuffled list. The first gives the first nbRocks elements a
        /// rock only, and each later pass adds a torch, beam or double beam to rock elements. Each
        /// Configure call carries over earlier flags and clears later ones, so the order of the
        /// passes matters.
        /// </summary>
        public void GenerateDecorElements(int nbRocks, int nbTorchs, int nbBeams, int nbDoubleBeams)
        {
            // Raises nbRocks so every other feature has enough rocks to sit on; rocks 4 with beams
            // 5 becomes rocks 5.
            if (nbTorchs > nbRocks || nbBeams > nbRocks || nbDoubleBeams > nbRocks)
            {
                nbRocks = Math.Max(Math.Max(nbTorchs, nbBeams), nbDoubleBeams);
            }

            // Shuffle list
            goldDecorElements.Shuffle<GoldDecorElement>();

            // Rocks
            {
                var count = 0;
                foreach (var elt in goldDecorElements)
                {
                    elt.Configure(rockEnabled: true, torchEnabled: false, beamEnabled: false, doubleBeamEnabled: false);
                    count ++;
                    if (count >= nbRocks)
                    {
                        break;
                    }
                }
            }
            
            // Torchs
            goldDecorElements.Shuffle<GoldDecorElement>();
            {
                var count = 0;
                foreach (var elt in goldDecorElements)
                {
                    if (elt.RockEnabled)
                    {
                        elt.Configure(rockEnabled: elt.RockEnabled, torchEnabled: true, beamEnabled: false, doubleBeamEnabled: false);
                        count ++;
                    }
                    if (count >= nbTorchs)
                    {
                        break;
                    }
                }
            }

            // Beams
            goldDecorElements.Shuffle<GoldDecorElement>();
            {
                var count = 0;
                foreach (var elt in goldDecorElements)
                {
                    if (elt.RockEnabled)
                    {
                        elt.Configure(rockEnabled: elt.RockEnabled, torchEnabled: elt.TorchEnabled, beamEnabled: true, doubleBeamEnabled: false);
                        count ++;
                    }
                    if(count >= nbBeams)
                    {
                        break;
                    }
                }
            }

            // Double beams
            goldDecorElements.Shuffle<GoldDecorElement>();
            {
                var count = 0;
                foreach (var elt in goldDecorElements)
                {
                    if (elt.RockEnabled)
                    {
                        elt.Configure(rockEnabled: elt.RockEnabled, torchEnabled: elt.TorchEnabled, beamEnabled: elt.BeamEnabled, doubleBeamEnabled: true);
                        count ++;
                    }
                    if (count >= nbDoubleBeams)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Destroys every spawned gold and rock object and clears the flag, so the next entry into
        /// a digging state spawns a new set.
        /// </summary>
        public void CleanElements()
        {
            // Gold items
            goldItems.ForEach(i => {
                GameObject.Destroy(i.gameObject);
            });

            // Dig rocks
            goldDigRocks.ForEach(r => {
                GameObject.Destroy(r.gameObject);
            });

            goldItems.Clear();
            goldDigRocks.Clear();

            // Say it's not done
            populated = false;
        }

        ///////////////////////////////////////////////
        // DIGGING DOOR
        ///////////////////////////////////////////////

        private MarketBubble bubble;

        /// <summary>
        /// Set by GenerateElements and cleared by CleanElements.
        /// </summary>
        private bool populated = false;
        /// <summary>
        /// Set once the door cost has been taken; WaitingForDiggingDoor waits for it.
        /// </summary>
        private bool paid = false;

        /// <summary>
        /// Pays only while waiting for the door and with no pending action, so repeated taps cannot
        /// charge twice. The counter is lowered at once, a pay action animates from the bubble, and
        /// the miner tap handler is removed.
        /// </summary>
        private void DiggingDoorDeal_Make()
        {
            if (state == GoldSubStageState.WaitingForDiggingDoor
                && actionManager.GetNbAction() == 0)
            {
                BkCounter counterCost = BkCounterMgr.Inst.GetCounter(diggingDoorCostModel);
                counterCost.AddNb(-diggingDoorCost);
                var actionPay = counterCost.CreateActionPay(diggingDoorCost, bubble.gameObject);
                actionManager.Add(actionPay);
                miner.GetComponent<Touchable>().OnTouchUpEvent -= DiggingDoorDeal_MakeFromMiner;
                paid = true;
            }
        }

        /// <summary>
        /// Handles a tap on the miner, paying only if the counter covers the cost.
        /// </summary>
        private void DiggingDoorDeal_MakeFromMiner(Touchable touchable)
        {
            if (DiggingDoorDeal_IsPossible())
            {
                DiggingDoorDeal_Make();
            }
        }

        /// <summary>
        /// True when the counter of the cost model holds at least diggingDoorCost.
        /// </summary>
        private bool DiggingDoorDeal_IsPossible()
        {
			var counterCost = BkCounterMgr.Inst.GetCounter(diggingDoorCostModel);
			return (counterCost.GetNb() >= diggingDoorCost);
        }

        /// <summary>
        /// Parents the bubble to the miner's bubble container at its local origin.
        /// </summary>
        private void DiggingDoorDeal_BubbleCreate(Action callback)
        {
            this.bubble = MarketBubbleManager.Inst.CreateBubbleIntIcon(diggingDoorCost, diggingDoorCostModel, callback, null);
            this.bubble.transform.parent = miner.BubbleContainer;
            this.bubble.transform.localPosition = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Clears the reference after destroying, so UpdateBubble stops touching it.
        /// </summary>
        private void DiggingDoorDeal_BubbleDestroy()
        {
            if(bubble)
            {
                GameObject.Destroy(bubble.gameObject);
                bubble = null;
            }
        }
        private void OnMinerClicked_Descend(Touchable touchable)
        {
            state = GoldSubStageState.Descending;
        }
    }
}
