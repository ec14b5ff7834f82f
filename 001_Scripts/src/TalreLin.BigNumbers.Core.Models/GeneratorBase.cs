/*
 * Runs one buyable item generator through the states Closed, Buyable, Constructing, InBox and
 * Opened, and keeps that state in the nested serializable Logic. Each frame, Update and
 * ManualUpdate show and hide the child objects and the cost bubble for the current state.
 * LogicUpdate adds elapsed time and moves Constructing to InBox once the delay has passed, then
 * fires m_Action_StateHasChanged, which Start wires to ShowStateVisual. Touches on the Buyable or
 * InBox children, or a tap on the cost bubble, start the next state. A purchase takes the cost
 * from a counter at once, but the state only changes when the queued coin animation finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Core.Gauge;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.UI;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models
{
    public class GeneratorBase : ButClickOnMe
    {
        [System.Serializable]
        public class Logic : PersistantData_Base
        {
            // PersistData
            public string m_Key;
            public int m_MaxItem;
            public int m_Order;
            public State m_State;
            public State m_StatePrec;
            public Model m_CostModelName;
            /// <summary>
            /// Amount taken from the counter named by m_CostModelName. A value of 1 gives an
            /// icon-only bubble, and any other value shows the number next to the icon.
            /// </summary>
            public int m_Cost = 2;

            /// <summary>
            /// Seconds spent in Constructing before LogicUpdate switches to InBox. It is compared
            /// with m_StateLength.TotalSeconds.
            /// </summary>
            public float m_DelayConstructing = 60;
            public float m_AppleGrowingDelay = 3;   // en secone

            /// <summary>
            /// Time accumulated since the current state began. It is reset to zero only when
            /// construction starts, in StartStateConstructing.
            /// </summary>
            public System.TimeSpan m_StateLength;

            public List<System.Int64> m_AppleTicks = new List<System.Int64>();
            public List<Models.Apples.AppleItem.State> m_AppleStates = new List<Models.Apples.AppleItem.State>();

            public int m_StonesLeft;
            public int m_StoneStrokesSustained;
        }

        public Logic m_Logic;

        public enum State
        {
            Closed,
            Buyable,
            Constructing,
            InBox,
            Opened,
            None
        };

        /// <summary>
        /// Fired when LogicUpdate moves Constructing to InBox, and by LaunchStateHasChanged. Start
        /// subscribes ShowStateVisual only after ManualStart, which refreshes the visuals directly
        /// the first time.
        /// </summary>
        protected System.Action m_Action_StateHasChanged;

        public string m_KeyNameForLD;

        /// <summary>
        /// Filled from the Opened child, inactive children included. It stays null when there is no
        /// Opened child.
        /// </summary>
        protected GeneratorSource[] m_ASource;

        protected GameObject m_GOBuyable;
        protected GameObject m_GOConstructing;
        protected GameObject m_GOInBox;
        protected GameObject m_GOOpened;

        protected AutoGauge MAutoGauge;

        protected ActionManager MActionManager = new ActionManager();
        public List<ItemBase> m_LItem = new List<ItemBase>();

        protected MarketBubble m_CostBubble;
        public bool m_CostBubleIsOnLeft;
        /// <summary>
        /// Local position under the Buyable child, used when the cost bubble is built.
        /// </summary>
        public Vector3 m_PosCostBubble = new Vector3(1.65f, 1.43f, -0.1f); //Il est modifié dans le prefab de certaines sub classes

        public GeneratorSource[] GetSources()
        {
            return m_ASource;
        }

        public void LaunchStateHasChanged()
        {
            if (null != m_Action_StateHasChanged)
                m_Action_StateHasChanged();
        }

        public virtual void LogicUpdate(System.TimeSpan _TS)
        {
            // StatePrec is cleared every tick. The cost bubble is rebuilt only while it is not
            // None.
            m_Logic.m_StatePrec = State.None;

            m_Logic.m_StateLength += _TS;

            // Example: with a 60 s delay, ticks add up until TotalSeconds reaches 60, then the
            // state becomes InBox. m_StateLength keeps counting after that.
            if (m_Logic.m_State == State.Constructing && m_Logic.m_StateLength.TotalSeconds >= m_Logic.m_DelayConstructing)
            {
                m_Logic.m_State = State.InBox;
                if (null != m_Action_StateHasChanged)
                    m_Action_StateHasChanged();
            }

            // Items are ticked whatever the generator's state.
            for (int i = 0; i < m_LItem.Count; ++i)
                m_LItem[i].LogicUpdate(_TS);
        }

        public virtual void GenerateToMax(bool _DoImmediate)
        {
            if (m_Logic.m_State == GeneratorBase.State.Opened)
            {
                // The count is taken once before the loop. With m_MaxItem 5 and 3 items,
                // GenerateOneItem runs twice; at or above the maximum the loop does not run.
                int NbToGen = m_Logic.m_MaxItem - m_LItem.Count;
                for (int i = 0; i < NbToGen; ++i)
                    GenerateOneItem(_DoImmediate);
            }
        }

        /// <summary>
        /// Does nothing here. Subclasses create the item and add it to m_LItem.
        /// </summary>
        public virtual void GenerateOneItem(bool _DoImmediate)
        {
        }

        public int CountItemToCollect()
        {
            int ItemToCollect = 0;
            for (int i = 0; i < m_LItem.Count; ++i)
            {
                // Null entries are skipped rather than counted.
                if (m_LItem[i] != null && m_LItem[i].CanBeCollected())
                    ItemToCollect++;
            }
            return ItemToCollect;
        }

        /// <summary>
        /// Transform.Find looks up a child by name or path and returns null when it is absent, so
        /// each visual child is optional.
        /// </summary>
        GameObject FindChild_LL(string _name)
        {
            Transform MTransform = transform.Find(_name);
            if (MTransform != null)
                return MTransform.gameObject;

            return null;
        }

        public virtual void Start()
        {
            if (m_Logic == null)
            {
                if (this is MarketShop)
                {
                    m_Logic = new MarketShop.Logic();
                }
                else
                {
                    m_Logic = new Logic();
                }
            }
            // ManualStart looks up the child visuals before the state-change handler is added.
            ManualStart();
            m_Action_StateHasChanged += ShowStateVisual;
        }

        public virtual void ManualStart()
        {

            FindVisualGameObjects();
            ShowStateVisual();
        }

        public virtual void EnterStage()
        {
        }

        void FindVisualGameObjects()
        {
            m_GOBuyable = FindChild_LL("Buyable");
            m_GOConstructing = FindChild_LL("Constructing");
            m_GOInBox = FindChild_LL("InBox");
            m_GOOpened = FindChild_LL("Opened");

            // The gauge starts hidden. SetGraphicState_Constructing shows it while building.
            Transform MTransform = transform.Find("Jauge");
            if (MTransform != null)
                MAutoGauge = MTransform.GetComponent<AutoGauge>();
            if (MAutoGauge != null)
                MAutoGauge.gameObject.SetActive(false);

            if (m_GOOpened)
                m_ASource = m_GOOpened.GetComponentsInChildren<GeneratorSource>(true);
        }

        public void ShowStateVisual()
        {
            // Closed deactivates the whole object, and Unity then stops calling its Update.
            if (m_Logic.m_State == State.Closed)
                gameObject.SetActive(false);
            else
                gameObject.SetActive(true);

            // All state visuals are hidden first, then the one matching the state is shown. Closed
            // and None show none of them.
            if (m_GOBuyable)
                m_GOBuyable.SetActive(false);
            if (m_GOConstructing)
                m_GOConstructing.SetActive(false);
            if (m_GOInBox)
                m_GOInBox.SetActive(false);
            if (m_GOOpened)
                m_GOOpened.SetActive(false);

            if (m_Logic.m_State == State.Buyable && m_GOBuyable)
                m_GOBuyable.SetActive(true);
            if (m_Logic.m_State == State.Constructing)
                m_GOConstructing.SetActive(true);
            if (m_Logic.m_State == State.InBox)
                m_GOInBox.SetActive(true);
            if (m_Logic.m_State == State.Opened && m_GOOpened)
                m_GOOpened.SetActive(true);
        }

        public virtual void Update()
        {
            // Nothing runs until ScTreasure reports the game as started.
            if (ScTreasure.Inst.m_GameIsStarted == false)
                return;

            ManualUpdate();
            MActionManager.Update();

            if (m_CostBubble != null)
            {
                // Each frame, the bubble shows whether the counter currently covers the cost.
                BkCounter MCounterCost = BkCounterMgr.Inst.GetCounter(m_Logic.m_CostModelName);
                m_CostBubble.SetDealPossible(MCounterCost.GetNb() >= m_Logic.m_Cost);
            }
        }

        public override void ManualUpdate()
        {
            if (ScTreasure.Inst.m_GameIsStarted == false)
                return;

            // Visual refresh order: the gauge while constructing, InBox cleanup, then the Buyable
            // bubble. StatePrec is cleared afterwards.
            base.ManualUpdate();

            SetGraphicState_Constructing();
            SetGraphicState_InBox();

            SetGraphicState_Buyable();

            m_Logic.m_StatePrec = State.None;
        }

        public virtual void SetInfoToGenerator(Logic _Info)
        {
            // Copies the configuration and state only. The key, the delays, m_StateLength and the
            // apple lists keep their current values.
            m_Logic.m_MaxItem = _Info.m_MaxItem;
            m_Logic.m_Order = _Info.m_Order;
            m_Logic.m_State = _Info.m_State;
            m_Logic.m_StatePrec = _Info.m_StatePrec;
            m_Logic.m_Cost = _Info.m_Cost;
            m_Logic.m_CostModelName = _Info.m_CostModelName;

        }

        public List<ItemBase> GetLItem()
        {
            return m_LItem;
        }

        public List<ItemBase> GetLItemToCollect()
        {
            // Capacity is preset to the full item count, the largest possible result.
            List<ItemBase> LItemToCollect = new List<ItemBase>(m_LItem.Count);
            for (int i = 0; i < m_LItem.Count; ++i)
            {
                if (m_LItem[i] != null && m_LItem[i].CanBeCollected())
                    LItemToCollect.Add(m_LItem[i]);
            }
            return LItemToCollect;
        }

        public void ItemIsLeaving(ItemBase _Item)
        {
            // List.Remove drops the first matching entry and does nothing if the item is absent.
            m_LItem.Remove(_Item);
        }

        public override void Child_OnTouchUp(string TouchedObjectName)
        {
            // Matches by substring of the touched object's name. The checks are independent, so a
            // name holding several keywords triggers each of them.
            if (TouchedObjectName.Contains("Buyable"))
            {
                StartStateConstructing();
            }
            if (TouchedObjectName.Contains("InBox"))
            {
                StartStateOpened();
            }
            // A touch on Opened switches on the debug time acceleration, but only when
            // IsModeEditorOrVALROVIA returns true.
            if (TouchedObjectName.Contains("Opened") && ScTreasure.Inst.IsModeEditorOrVALROVIA())
            {
                ScTreasure.Inst.m_TimeSpanAccelerationDebug = true;
            }
        }

        public void SetGraphicState_Buyable()
        {
            if (m_Logic.m_State == State.Buyable)
            {
                gameObject.SetActive(true);
                m_GOBuyable.SetActive(true);

                // The bubble is built on the first Buyable frame with no bubble, and rebuilt only
                // if StatePrec holds a state other than None at this point.
                if (m_Logic.m_StatePrec != State.None || m_CostBubble == null)
                {
                    if (m_CostBubble != null)
                        Destroy(m_CostBubble);

                    // Both bubble kinds call BubbleCallBack_StartStateConstructing when tapped.
                    if (m_Logic.m_Cost == 1)
                        m_CostBubble = MarketBubbleManager.Inst.CreateBubbleIcon(m_Logic.m_CostModelName, BubbleCallBack_StartStateConstructing);
                    else
                        m_CostBubble = MarketBubbleManager.Inst.CreateBubbleIntIcon(m_Logic.m_Cost, m_Logic.m_CostModelName, BubbleCallBack_StartStateConstructing);

                    // Parented under the Buyable child, so it hides along with it.
                    m_CostBubble.transform.parent = m_GOBuyable.transform;
                    m_CostBubble.transform.localPosition = m_PosCostBubble;

                    if (m_CostBubleIsOnLeft)
                        m_CostBubble.SetLeftSideBubble(true);
                }
            }
        }

        public virtual void BubbleCallBack_StartStateConstructing()
        {
            StartStateConstructing();
        }

        /// <summary>
        /// Returns false, changing nothing, when the state is not Buyable or the counter is below
        /// the cost. Otherwise the cost is removed at once and true is returned before the state
        /// actually changes.
        /// </summary>
        public virtual bool StartStateConstructing()
        {
            if (m_Logic.m_State == State.Buyable)
            {
                BkCounter MCounterCost = BkCounterMgr.Inst.GetCounter(m_Logic.m_CostModelName);
                if (MCounterCost.GetNb() >= m_Logic.m_Cost)
                {
                    MCounterCost.AddNb(-m_Logic.m_Cost);

                    ActionSerie MSerie = new ActionSerie();
                    ActionParallel MParallel = new ActionParallel();

                    // At most 9 coin animations play: a cost of 25 gives 9, a cost of 4 gives 4.
                    int NbAnim = m_Logic.m_Cost > 9 ? 9 : m_Logic.m_Cost;
                    for (int i = 0; i < NbAnim; ++i)
                    {
                        ActionSerie MS = new ActionSerie();
                        // A random start delay of 0 to 0.2 s staggers the coins that run in
                        // parallel.
                        MS.AddAction(new ActionWait(Random.Range(0.000f, 0.200f)));

                        ActionComeFromCounter MAnim = new ActionComeFromCounter(m_CostBubble.gameObject, m_Logic.m_CostModelName);
                        MS.AddAction(MAnim);

                        MParallel.AddAction(MS);
                    }

                    MSerie.AddAction(MParallel);

                    ActionDelegate MAD = new ActionDelegate();
                    // Runs only after every coin animation ends, because the serie waits for the
                    // parallel block. Without a Constructing child, the generator goes straight to
                    // Opened.
                    MAD.StartActionEvent += delegate {
                        m_GOBuyable.SetActive(false);
                        if (m_GOConstructing)
                        {
                            m_Logic.m_State = State.Constructing;
                            m_GOConstructing.SetActive(true);
                        }
                        else
                        {
                            StartStateOpened();
                        }

                        m_Logic.m_StateLength = new System.TimeSpan(0);

                        m_CostBubble.gameObject.SetActive(false);
                    };
                    MSerie.AddAction(MAD);

                    // The ActionManager is advanced in Update, so the purchase completes over the
                    // following frames.
                    MActionManager.Add(MSerie);

                    return true;
                }
            }
            return false;
        }


        public virtual void SetGraphicState_Constructing()
        {
            if (m_Logic.m_State == State.Constructing && MAutoGauge != null)
            {
                MAutoGauge.gameObject.SetActive(true);
                // Example: 30 s into a 60 s build gives a fill of 0.5 and a timer of 30.
                MAutoGauge.SetPercent((float)m_Logic.m_StateLength.TotalSeconds / m_Logic.m_DelayConstructing);
                MAutoGauge.SetTimer((float)(m_Logic.m_DelayConstructing - m_Logic.m_StateLength.TotalSeconds));
            }
        }

        public virtual void SetGraphicState_InBox()
        {
            // Swaps the Constructing visual for InBox and hides the build gauge.
            if (m_Logic.m_State == State.InBox)
            {
                if (m_GOConstructing)
                    m_GOConstructing.SetActive(false);

                if (m_GOInBox)
                    m_GOInBox.SetActive(true);

                if (MAutoGauge != null)
                    MAutoGauge.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Plays the opening sound and sets Opened whatever the previous state was.
        /// </summary>
        public virtual void StartStateOpened()
        {
            SoundMgr.PlaySoundOnCam("Sound/AppleBirth", 0.4f);
            m_Logic.m_State = State.Opened;
            if (m_GOInBox)
                m_GOInBox.SetActive(false);
            if (m_GOOpened)
                m_GOOpened.SetActive(true);
        }
    }
}
