using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;
using VALROVIA.NumberSentenceToSpeech;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Actions;
using static TalreLin.BigNumbers.Maths.InterpolateFct;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.UI;
using TalreLin.BigNumbers.Core.Managers;
using TalreLin.BigNumbers.Core.Market;

namespace TalreLin.BigNumbers.Core.Basket{
    /* =====================
     * BASKET de jeu
     * =====================*/
    public class BkBasket : Touchable
    {
        /// <summary>
        /// How far chests are closed for the player: ChestHasToBeClosed closes each chest on its
        /// own in FullyGuided, while every other mode is handled the same way here, so chests close
        /// only when all of them are full.
        /// </summary>
        public enum GuideMode
        {
            FullyGuided,
            HelpCarry,
            NotGuided
        }

        /// <summary>
        /// ShowElt lets the player work on the items, and draw areas only open when a chest or
        /// transfer is ready; ShowCard also runs letter recognition (UpdateWriting, OnGUI), makes
        /// trays shine in answer order, and speaks numbers on good answers.
        /// </summary>
        public enum VisuMode
        {
            ShowElt,
            ShowCard,
        }

        public BkBasket.GuideMode GetGuideMode()
        {
            return m_GuideMode;
        }

        // Panier de jeu de 10 collonnes
        public bool m_ButtonVisuModeIsVisible = true;

       /// <summary>
       /// Static access point, set in Awake, so the last basket to wake is the one other code
       /// reaches.
       /// </summary>
       public static BkBasket Inst;
        /* === sous-class === */
        private  BkPrefMgr m_PrefMgr;   // gestion de sauvegarde
        /// <summary>
        /// Content of the current operation; ComputeContentForAddition and
        /// ComputeContentForSubstraction clear and rebuild it at each opening, and its m_TrayMgr
        /// stays null until then, which Update, OnGUI and SetVisuMode test before touching trays.
        /// </summary>
        private BkLevel m_Level;   // gestion du contenu (plaque du nombre initial)
        
        public TalreLin.BigNumbers.Actions.ActionManager    MActionManager;  // gestion des actions en cours

        public bool                         m_UseMorphing = true;
        public bool m_UseMorphingForInversed = false;

        /// <summary>
        /// Set by OpenForSubstraction and cleared by ComputeContentForAddition; Update, Open_LL,
        /// ComputeContentForSubstraction and Close read its cost, items, dealer and manager, so a
        /// subtraction needs it set before its content is computed.
        /// </summary>
        [NonSerialized]
        public MarketDeal m_DealSubstraction = null; //If the basket is open for performing a substraction, this deal allows us to sell stuff

        private VisuMode m_VisuMode = VisuMode.ShowElt;
        public VisuMode m_DefaultVisuMode = VisuMode.ShowElt;
        public BkButtonVisuMode m_ButtonVisuMode = null;

        /// <summary>
        /// Set by each Open call; only the comparison with FullyGuided matters in this class.
        /// </summary>
        private GuideMode m_GuideMode = GuideMode.FullyGuided;
        /// <summary>
        /// Shared "close chests now" flag for non fully guided modes; UpdateDrawing recomputes it
        /// each frame in ShowElt, and ChestHasToBeClosed returns it for every chest, so all chests
        /// close together once all are full.
        /// </summary>
        private  bool m_NotGuidedMode_AllChestHaveToBeClosed = true;
        /// <summary>
        /// Draw areas are indexed like m_LTrayOrderForWriting, so the area at index i belongs to
        /// the tray at index i; Start fills one per NbrDrawMgr.
        /// </summary>
        private BkDrawLetter[] m_ADrawLetter = new BkDrawLetter[11];   // gestion des dessins des nombres transformés
        private BkDrawReco m_DrawReco = new BkDrawReco();   // detection des lettres dessignée
        private BkCounterMgr m_CounterMgr = null;

        public ModelBase m_CurrentModel = null;

        public bool m_Debug_CanOpenBasketIfBlocked = false;

        private BkCounter m_LastCurrentCounterWhenClosing;
        public bool m_LastOperationWasAddition = true;
        private ScTreasure.StageChoice m_LastStage;
        [SerializeField]
        private NbrDrawMgr[] m_ANumberDrawMgr;

        /// <summary>
        /// One flag per column, indexed by columnPower; a column counts as complete when its chest
        /// received the right number, and when all flags are true HasFoundGoodLetterOnChest starts
        /// the final action.
        /// </summary>
        public List<bool> m_LLetterComplete;
        /// <summary>
        /// Holds 2*w-1 slots for w columns: slots 0 to w-1 hold chest cards by column power, and
        /// slots w and up hold transfer cards at w plus the transfer's low column power. With 3
        /// columns there are 5 slots, and a transfer with low power 1 goes to slot 4.
        /// </summary>
        public List<GameObject> m_LTemporaryCard;   //cartes temporaire crées au moment de lacher
        /// <summary>
        /// Answer order from BkBasketFunc.ComputeOrderOfAnswer, mixing chests and transfers; reset
        /// each time PrepareOrderOfAnswer runs.
        /// </summary>
        private  List<BkTrayBase> m_LTrayOrderForWriting = null;
        /// <summary>
        /// Index into m_LTrayOrderForWriting of the tray expected next; GetNextTrayToWrite returns
        /// the list count when nothing is waiting, which callers treat as "all written".
        /// </summary>
        private int m_CurrentOrderForWritting = 0;
        public bool m_WasOpenOnce = false;

        /// <summary>
        /// An open request counts as open for 5 seconds after AskToOpen (see IsOpenOrAskedToOpen),
        /// and Open_LL clears it.
        /// </summary>
        private bool m_IsAskedToOpen = false;
        private float m_TimeAskedToOpen;
        public bool m_IsOpen = false;
        public bool m_IsClosing = false;
        public bool m_FinalActionIsStarted;
        /// <summary>
        /// Set by Open_LL; IsOpen stays false for 0.5 seconds after it, and transfer draw areas
        /// wait the same delay, so nothing reacts while the panel is still sliding.
        /// </summary>
        private float m_LastTimeOpening = 0;

        private Vector3[] m_TargetCountPos;

        /// <summary>
        /// Guards the subtraction deal action in Update so it is queued once per subtraction;
        /// OpenForSubstraction resets it.
        /// </summary>
        private bool m_HasDoneActionDeal = false; //To make sure we perform the action only once

        // PUBLICO-PRIVE
        /* === gui et graphic === */
        [SerializeField]
        private GameObject m_Background;     // le rectangle de fond   
        [SerializeField]
        public GameObject m_SignNegSubstract;
        [SerializeField]
        public GameObject m_SignPlus;
        [SerializeField]
        public GameObject[] m_ACaisseSubstract;     // les caisses du volet soutraction

        [SerializeField]
        public GameObject m_ArrowToCarrySubstract;     // la fleche pour emprunter un 10, sur le dernier volet de soustraction

        [SerializeField]
        private GameObject m_ButtonGoToMap;    // bouton pour activer ou non le countingpanel
        private Vector3 m_TargetBackgroundPos;
        
        /// <summary>
        /// Default only; Start replaces it with the scale of the child named Background, and
        /// SetTargetPos and the counter layout use that value.
        /// </summary>
        private Vector3 m_TargetBackgroundScale = new Vector3(16, 10, 1.0f);
        
        /* === props for graphic appearance === */
        private float m_ExtraOnLeft = 4.0f;                 // debordement du fond sur l'écran

        /// <summary>
        /// Filled in Start from the first subtraction crate; OpenForSubstraction reuses only its z
        /// when it places each crate.
        /// </summary>
        public Vector3 m_SubstractionBullStartingPos;

        public AnimationCurve m_Curve;
        public AnimationCurve m_CurveSimple;

        private ActionInterpolateCurve m_ActCurve;

        private ActionBubbleGoToBasket m_ActionBubbleGoToBasket;

        /// <summary>
        /// Running close sequence; Open_LL aborts it when the basket reopens before the close
        /// finishes.
        /// </summary>
        private TalreLin.BigNumbers.Actions.ActionParallel m_ActClose = null;

        /// <summary>
        /// Called from the close queue after the deal animations and before the closing flag is
        /// cleared; each Open call replaces it.
        /// </summary>
        private Action m_CallBackOnClose = null;

        /*  *******  *****  ******  *******
         *  *          *    *       *
         *  *******    *    ******  *******
         *  *          *         *  *     *
         *  *******  *****  ******  *******
         * -----------------------------------
         * MONO DEFAULT
         *
         */
        public void Awake()
        {

            // Sizes the background and touch collider from the orthographic camera. With
            // orthographicSize 5 and aspect 1.7777778: width = 5*1.7777778*2*0.93 + 4 ≈ 20.53,
            // height = 5*2*0.95 = 9.5, and the collider is about 22.53 by 5*2*0.9+2 = 11.
            Inst = this;
            m_Level = new BkLevel();
            m_PrefMgr = new BkPrefMgr();
            MActionManager = new TalreLin.BigNumbers.Actions.ActionManager();

            m_CounterMgr = new BkCounterMgr();
            // mise à jour de la taille de l'image du fond
            float ScrSizeY = Camera.main.orthographicSize; // taille en Y de l'ecran, en mettre
            float ScrRatioXY = Camera.main.aspect;

            float ImgSizeX = ScrSizeY * ScrRatioXY * 2.0f*0.93f + m_ExtraOnLeft;
            m_Background.transform.localScale = new Vector3(ImgSizeX, ScrSizeY * 2.0f*0.95f, 1);
            GetComponent<BoxCollider>().size = new Vector3(ImgSizeX + 2, ScrSizeY * 2.0f * 0.9f + 2, 1);
        }
        /// <summary>
        /// Order matters: the background scale must be read before the counters are created and the
        /// target position is computed, and the basket is snapped to the closed target so it starts
        /// off-screen without animating.
        /// </summary>
        public void Start()
        {
            m_IsOpen = false;
            ShowBackround(m_IsOpen);

            Transform baskBackgroung = transform.Find("Background").transform;
            m_TargetBackgroundScale = baskBackgroung.localScale;

            // Only this crate's z is reused later, when OpenForSubstraction places each crate over
            // its tray.
            m_SubstractionBullStartingPos = m_ACaisseSubstract[0].transform.localPosition;
            m_CurrentModel = ModelBank.GetModel(Model.Apple);

            m_CounterMgr.CreateCounters(transform.Find("Instance").gameObject, m_TargetBackgroundScale.x);
            SetTargetPos(m_IsOpen);
            transform.localPosition = m_TargetBackgroundPos;

            // One BkDrawLetter per NbrDrawMgr, in the same order, so the draw area at index i uses
            // the i-th drawing manager.
            for (int i = 0; i < m_ANumberDrawMgr.Length; ++i)
            {
                m_ADrawLetter[i] = new BkDrawLetter();
                m_ADrawLetter[i].Create(m_ANumberDrawMgr[i]);
            }

            m_DrawReco.Start(m_UseMorphing, m_UseMorphingForInversed);

            // When the level has no tray manager yet, SetVisuMode only stores the mode.
            SetVisuMode(m_DefaultVisuMode);

            m_ButtonVisuMode = GetComponentInChildren<BkButtonVisuMode>(true);
            m_ButtonVisuMode.SetVisible(false);
            var pos = m_ButtonVisuMode.transform.localPosition;
            // Puts the mode button near the right edge: with a background 16 wide, x = 16*0.5 -
            // 0.7 = 7.3.
            pos.x = m_TargetBackgroundScale.x * .5f - 0.7f;
            m_ButtonVisuMode.transform.localPosition = pos;
        }

        /// <summary>
        /// OnTouchDown records a new time only when the previous one is at least this many seconds
        /// old, so a second tap inside the window leaves the first tap's time in place.
        /// </summary>
        private float m_DoubleClicTimeThreshold = .5f;
        private float m_LastClicDownTime;
        public void Update()
        {
            // The E key toggles the visual mode even before the game has started, since this test
            // comes before the early return.
            if (Input.GetKeyUp(KeyCode.E))
            {
                ToggleVisuMode();
            }

            // Nothing else runs while a treasure scene exists and its game has not started; with
            // no treasure scene the basket updates normally.
            if( ScTreasure.Inst!=null )
            {
                if( ScTreasure.Inst.m_GameIsStarted==false )
                {
                    return;
                }
            }

            m_Level.Update();
            MActionManager.Update();

            // Subtraction is settled when the tray manager exists and holds no negative item; the
            // deal is then validated with its manager (when it has one) and the deal action is
            // queued, and m_HasDoneActionDeal keeps this to one pass.
            if (!m_HasDoneActionDeal 
                && m_Level.m_TrayMgr != null
                && !CurrentIsAddition()
                && m_Level.m_TrayMgr.CountNbNegativ() == 0)
            {
                m_HasDoneActionDeal = true;

                if (m_DealSubstraction.dealManager != null)
                {
                    m_DealSubstraction.dealManager.DealHasBeenValidated(m_DealSubstraction);
                }

                CreateActionDoDeal();
            }

            if( m_Level.m_TrayMgr != null )
            {
                // Drawing and writing run only while some column is still incomplete; ShowElt only
                // handles draw areas, while ShowCard also runs recognition and answer order.
                if( m_LLetterComplete.Count > GetNbLetterDrawned() )
                {
                    if (m_VisuMode == VisuMode.ShowElt)
                    {
                        UpdateDrawing();
                    }
                    else
                    {
                        UpdateDrawing();
                        UpdateWriting();
                    }
                }
            }

            // The level's FixedUpdate only runs once the 0.5 second opening delay has passed.
            if (IsOpen())
            {
                m_Level.FixedUpdate();
            }

            // FOR DEALS: circle the negative signs
            List<ItemBase> items = m_SignNegSubstract.GetComponentsInChildren<ItemBase>().ToList();
            // Items held under the negative sign are laid out on a turning circle; the angle
            // offset restarts at zero when their count changes and otherwise grows with elapsed
            // time.
            if (itemsCount != items.Count)
            {
                itemsElapsed = 0.0f;

                itemsCount = items.Count;
            }
            else if(itemsCount > 0)
            {
                itemsElapsed += Time.deltaTime;
            }
            // Spreads items evenly: with 4 items the segment is π/2, so at zero elapsed time they
            // sit at (0.4,0), (0,0.4), (-0.4,0) and (0,-0.4).
            float segment = 2*(float)Math.PI / items.Count;

            int i = 0;
            foreach (ItemBase itemBase in items)
            {
                // Radius 0.4 around the sign; z grows by 0.1 per item (0.1, 0.2, ...) so
                // overlapping items keep a fixed draw order.
                Vector3 coords = new Vector3((float)Math.Cos(segment * i + itemsElapsed) * 0.4f, (float)Math.Sin(segment * i + itemsElapsed) * 0.4f, 0.1f * (i+1));

                itemBase.transform.localPosition = coords;
                ++i;
            }
        }

        private int itemsCount = 0;
        private float itemsElapsed = 0.0f;

        private Vector3 m_SignNegSubstractGlobalPosition;
        private Vector3 m_SignNegSubstractLocalPosition;

        /// <summary>
        /// Lets the recognizer draw the player's strokes, under the same conditions that make
        /// Update run UpdateWriting.
        /// </summary>
        private void OnGUI()
        {
            if( m_VisuMode == VisuMode.ShowCard )
            {
                if( m_Level.m_TrayMgr != null )
                {
                    if( m_LLetterComplete.Count > GetNbLetterDrawned() )
                    {
                        m_DrawReco.OnGUI();
                    }
                }
            }
        }

        public VisuMode GetVisuMode()
        {
            return m_VisuMode;
        }
        /// <summary>
        /// Passes the mode to the tray and transfer managers; switching to ShowCard closes every
        /// open draw area, while switching to ShowElt leaves them as they are.
        /// </summary>
        public void SetVisuMode(VisuMode _Mode)
        {
            m_VisuMode = _Mode;

            if (m_Level.m_TrayMgr != null)
            {
                m_Level.m_TrayMgr.SetVisuMode(m_VisuMode);

                for (int i = 0; i < m_ADrawLetter.Length; ++i)
                {
                    if(m_ADrawLetter[i] != null
                        && _Mode == VisuMode.ShowCard)
                    {
                        m_ADrawLetter[i].Close();
                    }
                }

                m_Level.m_TransfoMgr.SetVisuMode(m_VisuMode);
            }
        }

        /// <summary>
        /// After the switch the answer order is rebuilt, which puts every tray back to waiting with
        /// zero wrong answers, so writing starts again from the first tray.
        /// </summary>
        public void ToggleVisuMode()
        {
            m_ADrawLetter[0].Close();
            if(m_VisuMode == VisuMode.ShowElt)
            {
                SetVisuMode(VisuMode.ShowCard);
            }
            else
            {
                SetVisuMode(VisuMode.ShowElt);

            }

            PrepareOrderOfAnswer();
        }

        public override void OnTouchDown()
        {
            base.OnTouchDown();
            if (!(Time.time < m_LastClicDownTime + m_DoubleClicTimeThreshold))
            {
                m_LastClicDownTime = Time.time;
            }
        }

        /// <summary>
        /// Walks the answer order and handles each chest or transfer at its index, then updates the
        /// draw area with the same index; null entries are skipped together with their draw area
        /// update.
        /// </summary>
        private void UpdateDrawing()
        {
            if (m_VisuMode == VisuMode.ShowElt && m_GuideMode != GuideMode.FullyGuided)
            {
                // Only in ShowElt and a non fully guided mode; in other cases the flag keeps its
                // last value.
                m_NotGuidedMode_AllChestHaveToBeClosed = ComputeAllChestHaveToBeClosed();
            }

            for (int iOrder = 0; iOrder < m_LTrayOrderForWriting.Count; ++iOrder)
            {
                BkTrayBase tray = m_LTrayOrderForWriting[iOrder];

                if (tray == null)
                {
                    continue;
                }

                if (tray is BkTrayChest )
                {
                    UpdateDrawingForChest(iOrder, tray as BkTrayChest);
                }

                if (tray is BkTransfo2)
                {
                    UpdateDrawingForTransfo(iOrder, tray as BkTransfo2);
                }

                m_ADrawLetter[iOrder].Update();
            }
        }

        /// <summary>
        /// Returns false at the first chest that is not full; transfers and null entries are
        /// ignored, so an order with no chest gives true.
        /// </summary>
        private bool ComputeAllChestHaveToBeClosed()
        {
            for (int iOrder = 0; iOrder < m_LTrayOrderForWriting.Count; ++iOrder)
            {
                BkTrayBase tray = m_LTrayOrderForWriting[iOrder];

                if (tray == null)
                {
                    continue;
                }

                if (tray is BkTrayChest)
                {
                    BkTrayChest pTrayChest = tray as BkTrayChest;
                    if ( pTrayChest.ComputeIsFull() == false )
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Fully guided: this chest closes as soon as it is full. Other modes: all chests wait
        /// until every chest in the order is full.
        /// </summary>
        private bool ChestHasToBeClosed(BkTrayChest trayChest)
        {
            if (m_GuideMode == GuideMode.FullyGuided)
            {
                return trayChest.ComputeIsFull();
            }
            else
            {
                return m_NotGuidedMode_AllChestHaveToBeClosed;
            }
        }

        /// <summary>
        /// Three steps per chest: open a draw area when the chest is ready, accept a completed
        /// drawing, and in editor or VALROVIA mode fill the column with its goal at once.
        /// </summary>
        private void UpdateDrawingForChest(int iOrder, BkTrayChest trayChest)
        {
            bool trayChestIsOpen = trayChest.m_State == BkTrayChest.State.Opened || trayChest.m_State == BkTrayChest.State.Full;
            // A draw area starts only when it is hidden, the chest is Opened or Full, and its
            // column is not done yet.
            if ( m_ADrawLetter[iOrder].m_State == BkDrawLetter.State.NotVisible
                    && trayChestIsOpen 
                    && m_LLetterComplete[trayChest.columnPower] == false 
                    )
            {
                int Line = m_Level.m_TrayMgr.m_NbLine - 1;

                // Only in ShowElt: the chest is closed first, then a draw area opens over its last
                // line after 0.25 seconds.
                if (ChestHasToBeClosed(trayChest) && m_VisuMode == VisuMode.ShowElt)
                {
                    m_Level.m_TrayMgr.OpenChest(trayChest.columnPower, false);
                    m_ADrawLetter[iOrder].StartDrawAreaDelayed(m_Level.m_TrayMgr, trayChest.columnPower, Line, .25f);
                }
            }

            // The number the player drew is accepted as is; the check against the goal happens
            // only on the recognition path (HasFoundLetterInChest).
            if (m_ADrawLetter[iOrder].m_State == BkDrawLetter.State.Complete
                    && m_LLetterComplete[trayChest.columnPower] == false)
            {
                HasFoundGoodLetterOnChest(trayChest, m_ADrawLetter[iOrder].m_NumberToDraw);
            }

            // Skips drawing entirely in these modes by completing the column with the chest's goal
            // value as soon as it is checked.
            if( ScTreasure.Inst.IsModeEditorOrVALROVIA() 
                && m_LLetterComplete[trayChest.columnPower] == false)
            {
                BkTrayChest tmp = (BkTrayChest)m_LTrayOrderForWriting[iOrder];

                HasFoundGoodLetterOnChest(trayChest, (int)tmp.GetGoalValue());
            }
        }

        /// <summary>
        /// Resets the open and requested flags without any animation or sound.
        /// </summary>
        public void PostLoad()
        {
            m_IsAskedToOpen = false;
            m_IsOpen = false;
        }

        /// <summary>
        /// A transfer counts as active as soon as it contains something.
        /// </summary>
        private void UpdateDrawingForTransfo(int iOrder, BkTransfo2 transfo)
        {
            // Si la transfo vient de s'activer
            bool bTransfoOuverte = transfo.ContainsSomething();

            // Waits until half a second after opening, then switches the transfer off and opens
            // its draw area almost at once.
            if (m_ADrawLetter[iOrder].m_State == BkDrawLetter.State.NotVisible
                && bTransfoOuverte
                && Time.time > m_LastTimeOpening + 0.5f)
            {
                transfo.SetOnOff(false);

                m_ADrawLetter[iOrder].StartDrawAreaDelayed(transfo, 0.0005f);
            }

            // ShowCard accepts the transfer with value 1; ShowElt instead ejects the pack and the
            // ten items from the transfer.
            if (m_ADrawLetter[iOrder].m_State == BkDrawLetter.State.Complete )
            {
                if (m_VisuMode == VisuMode.ShowCard)
                {
                    HasFoundGoodLetterOnTransfo(transfo, 1);
                }
                else
                {
                    transfo.EjectPack();
                    transfo.Eject10Item();
                }
            }
        }

        /// <summary>
        /// Only in ShowCard: the tray at the current index shines while it waits for recognition
        /// and its draw area is hidden, and every tray that is not current stops shining.
        /// </summary>
        private void UpdateShowParticleForWriting()
        {
            if (m_VisuMode != VisuMode.ShowCard)
            {
                return;
            }

            for (int iOrder=0; iOrder< m_LTrayOrderForWriting.Count; ++iOrder)
            {
                BkTrayBase tray = m_LTrayOrderForWriting[iOrder];

                if (tray == null)
                {
                    continue;
                }

                // The current tray keeps its shine state while its draw area is visible or once it
                // has left WaitForReco, since neither branch touches it then.
                if (m_LTrayOrderForWriting.Count > m_CurrentOrderForWritting
                    && tray == m_LTrayOrderForWriting[m_CurrentOrderForWritting]
                    && tray.m_AnswerState == BkTrayBase.AnswerState.WaitForReco
                    )
                {
                    if (m_ADrawLetter[iOrder].m_State == BkDrawLetter.State.NotVisible)
                    {
                        if (tray is BkTrayChest)
                        {
                            (tray as BkTrayChest).DoShine(true);
                        }
                        else
                        {
                            (tray as BkTransfo2).DoShine(true);
                        }
                    }

                }
                else
                {
                    if (tray is BkTrayChest)
                    {
                        (tray as BkTrayChest).DoShine(false);
                    }
                    else if(tray is BkTransfo2)
                    {
                        (tray as BkTransfo2).DoShine(false);
                    }
                }
            }
        }

        /// <summary>
        /// Counts a wrong answer on the current tray and asks BkBasketFunc to speak the column's
        /// operation again.
        /// </summary>
        public void AddFalseAnswer()
        {
            if (m_CurrentOrderForWritting < 0 || m_CurrentOrderForWritting >= m_LTrayOrderForWriting.Count)
            {
                return;
            }

            // Wrong answers are dropped while a spoken column explanation is still running, up to
            // 6 seconds after it started.
            if( BkBasketFunc.m_DoVisualForSayColumnOperation_HasSaidEnd == false
                && Time.time < BkBasketFunc.m_DoVisualForSayColumnOperation_StartTime + 6.0f)
            {
                return;
            }

            BkTrayBase tray = m_LTrayOrderForWriting[m_CurrentOrderForWritting];
            tray.m_NbFalseAnswer += 1;

            int iCollumn = GetCurrentCollumnToWrite(m_CurrentOrderForWritting);
            // The last argument is true from the second wrong answer on this tray.
            BkBasketFunc.SayColumnOperation(this, iCollumn, m_LTrayOrderForWriting, m_CurrentOrderForWritting, tray.m_NbFalseAnswer>1);
        }

        /// <summary>
        /// A transfer resolves to the column of the tray after it, by recursion; a chest gives its
        /// column power; an index out of range or any other tray type gives 0. With the order
        /// [chest 0, transfer, chest 1], index 1 gives chest 1's power.
        /// </summary>
        public int GetCurrentCollumnToWrite(int _CurrentOrderForWritting)
        {
            if(_CurrentOrderForWritting<0
                || _CurrentOrderForWritting>= m_LTrayOrderForWriting.Count
                )
            {
                return 0;
            }

            BkTrayBase tray = m_LTrayOrderForWriting[_CurrentOrderForWritting];
            if( tray is BkTransfo2)
            {
                return GetCurrentCollumnToWrite(_CurrentOrderForWritting+1);
            }
            else if( tray is BkTrayChest)
            {
                return (tray as BkTrayChest).columnPower;
            }

            return 0;
        }

        /// <summary>
        /// First tray still waiting for recognition, with or without help; the list count means
        /// none is left.
        /// </summary>
        private int GetNextTrayToWrite()
        {
            for (int i = 0; i < m_LTrayOrderForWriting.Count; ++i)
            {
                if (m_LTrayOrderForWriting[i].m_AnswerState == BkTrayBase.AnswerState.WaitForReco
                    || m_LTrayOrderForWriting[i].m_AnswerState == BkTrayBase.AnswerState.WaitForRecoHelp
                    )
                {
                    return i;
                }
            }
            return m_LTrayOrderForWriting.Count;
        }

        /// <summary>
        /// Linear search over all draw areas by linked tray; null when none is linked, which
        /// callers allow.
        /// </summary>
        private BkDrawLetter FindDrawLetterAssociatedToTray(BkTrayBase _Tray)
        {
            for (int i = 0; i < m_ADrawLetter.Length; ++i)
            {
                if(m_ADrawLetter[i].m_LinkedTray == _Tray)
                {
                    return m_ADrawLetter[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Recognition results are handled in the order the recognizer returns them, so several
        /// letters found in one frame are processed one after another.
        /// </summary>
        private void UpdateWriting()
        {
            UpdateShowParticleForWriting();

            if (m_DrawReco.Update())
            {
                for (int i = 0; i < m_DrawReco.m_LRecoInfo.Count; ++i)
                {
                    HasFoundLetter(m_DrawReco.m_LRecoInfo[i]);
                }
            }

            // Affiche la flêche pour chaque écriture erronée 3 fois
            for (int i = 0; i < m_LTrayOrderForWriting.Count; ++i)
            {
                BkTrayBase tray = m_LTrayOrderForWriting[i];
                // After three wrong answers, and once the spoken explanation has ended, a waiting
                // tray moves to WaitForRecoHelp, which stops this from repeating, and its draw
                // area opens over it as help.
                if (tray.m_AnswerState == BkTrayBase.AnswerState.WaitForReco
                    && tray.m_NbFalseAnswer >=3 
                    && BkBasketFunc.m_DoVisualForSayColumnOperation_HasSaidEnd == true
                )
                {
                    tray.m_AnswerState = BkTrayBase.AnswerState.WaitForRecoHelp;

                    if ( m_ADrawLetter[i].m_State == BkDrawLetter.State.NotVisible )
                    {
                        if( tray is BkTrayChest)
                        {
                            BkTrayChest trayChest = tray as BkTrayChest;
                            int Line = m_Level.m_TrayMgr.m_NbLine - 1; 
                            m_ADrawLetter[i].StartDrawAreaDelayed(m_Level.m_TrayMgr, trayChest.columnPower, Line, .25f);
                        }
                        else
                        {
                            m_ADrawLetter[i].StartDrawAreaDelayed(tray as BkTransfo2, .25f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the transfer card for the operation, marks the transfer done, closes its draw
        /// area and moves to the next waiting tray.
        /// </summary>
        private void HasFoundGoodLetterOnTransfo(BkTransfo2 transfo, int Value)
        {
            if (CurrentIsAddition())
            {
                CreateCardOnTransfoForAddition(transfo, Value);
            }
            else
            {
                BkTray tray = m_Level.m_TrayMgr.GetTray(transfo.m_ColumnPowerHigh, 0);

                // Subtraction rejects the borrow when the higher column's first-line tray has no
                // item and has not received a carried ten; the effect and sound play and the
                // transfer stays unanswered.
                if( tray.itemManager.CountNbItem()==0 && tray.carryHasAddedTen==false)
                {
                    tray.DoNoNoFx();
                    SoundMgr.PlaySoundOnCam("Sound/RecoUnknown", 0.2f);

                    return;
                }

                CreateCardOnTransfoForSubtraction(transfo, Value);
            }

            transfo.m_AnswerState = BkTrayBase.AnswerState.Done;

            BkDrawLetter pDrawLetter = FindDrawLetterAssociatedToTray(transfo);
            if (pDrawLetter != null)
                pDrawLetter.Close();

            // The next tray inherits at most one wrong answer from the transfer: after 3 misses it
            // starts at 1, so its next miss already counts as a repeat.
            m_CurrentOrderForWritting = GetNextTrayToWrite();

            if (m_CurrentOrderForWritting < m_LTrayOrderForWriting.Count
                && m_CurrentOrderForWritting >= 0)
            {
                BkTrayBase tray = m_LTrayOrderForWriting[m_CurrentOrderForWritting];
                tray.m_NbFalseAnswer = (transfo.m_NbFalseAnswer > 1) ? 1 : transfo.m_NbFalseAnswer;
            }
            UpdateShowParticleForWriting();

            m_ButtonVisuMode.SetVisible(false);

            if(m_VisuMode == VisuMode.ShowCard)
            {
                // Speaks the value of the transfer's high column in ShowCard.
                ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumber(BkMathFunc.GetValueOfColumn(transfo.m_ColumnPowerHigh));
            }
        }

        /// <summary>
        /// Places the card, marks the column complete, then either starts the final action when all
        /// columns are complete or speaks the column amount.
        /// </summary>
        private void HasFoundGoodLetterOnChest(BkTrayChest chest, int Value)
        {
            CreateCardOnChest(chest, Value);

            m_LLetterComplete[chest.columnPower] = true;

            m_ButtonVisuMode.SetVisible(false);

            // Completion is checked over the tray manager's column count, which PrepareCards used
            // to size m_LLetterComplete.
            bool AllIsComplete = true;
            for (int i = 0; i < GetNbCollumn(); ++i)
            {
                if (!m_LLetterComplete[i])
                {
                    AllIsComplete = false;
                }
            }

            if (AllIsComplete)
            {
                CreateFinalAction();
            }
            else if(m_VisuMode == VisuMode.ShowCard 
                    && chest.m_AnswerState== BkTrayBase.AnswerState.WaitForReco )
            {
                // Speaks the digit times BkMathFunc.GetValueOfColumn of the chest's column; this
                // runs before the state becomes Done, so it only happens when the chest was in
                // plain WaitForReco.
                ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumber(Value * BkMathFunc.GetValueOfColumn(chest.columnPower)); 
            }

            // Marking the chest Done before GetNextTrayToWrite makes the search skip it.
            chest.m_AnswerState = BkTrayBase.AnswerState.Done;

            BkDrawLetter pDrawLetter = FindDrawLetterAssociatedToTray(chest);
            if (pDrawLetter != null)
                pDrawLetter.Close();

            m_CurrentOrderForWritting = GetNextTrayToWrite();

            UpdateShowParticleForWriting();
        }

        /// <summary>
        /// The goal comes from the level, keyed on the transfer's low column power and the
        /// operation; any other value counts as a wrong answer and the transfer stays open.
        /// </summary>
        private void HasFoundLetterInTransfo(BkDrawReco.RecoInfo ri)
        {
            BkTransfo2 transfo = ri.m_Tray as BkTransfo2;
            int Encours_ParHighCol = transfo.m_ColumnPowerLow;
            int Goal = m_Level.GetGoalTransfo(Encours_ParHighCol, CurrentIsAddition());
            if (ri.m_Value != Goal)
            {
                AddFalseAnswer();
                Debug.Log("Lettre transfo erronée: " + ri.m_Value + "  Au lieu de : " + 1);
                return;
            }

            HasFoundGoodLetterOnTransfo(ri.m_Tray as BkTransfo2, ri.m_Value);
        }
        /// <summary>
        /// A recognized number other than the chest's goal counts as a wrong answer and leaves the
        /// column incomplete.
        /// </summary>
        private void HasFoundLetterInChest(BkDrawReco.RecoInfo ri)
        {
            BkTrayChest chest = ri.m_Tray as BkTrayChest;

            if (chest.GetGoalValue() != ri.m_Value)
            {
                // la lettre ne correspond pas...
                AddFalseAnswer();

                return;
            }

            HasFoundGoodLetterOnChest(chest, ri.m_Value);
        }
        /// <summary>
        /// Sends a recognized letter to the handler for its tray type; a letter on any other kind
        /// of tray only logs and plays the unknown-letter sound.
        /// </summary>
        private void HasFoundLetter(BkDrawReco.RecoInfo ri)
        {
            if (ri.m_Tray is BkTransfo2)
            {
                HasFoundLetterInTransfo(ri);
            }
            else if( ri.m_Tray is BkTrayChest)
            {
                HasFoundLetterInChest(ri);
            }
            else if( !(ri.m_Tray is BkTrayChest) )
            {
                Debug.Log("Lettre dessinée en dehors d'un chest ");
                SoundMgr.PlaySoundOnCam("Sound/RecoUnknown", 0.2f);
            }
        }

        /*
         * Create a Card on a chest. 
         * The chest contains the position extractible for this kind of operation
    */
        private GameObject CreateCardOnChest(BkTrayChest chest, int Value)
        {
            // The card takes the current model's color, is centered on the chest's external bounds
            // and is scaled from their size; with bounds (0,0) to (2,3) the center is (1,1.5) and
            // the scale 2 by 3 times the factor.
            chest.SetLetterWritten();

            GameObject card = CardManager.Inst.CreateWhiteCard(Value, GetCurrentModel().GetColor(), true);   // créé une plaque attribuée à "chest"

            Vector3 GlobalMin = chest.GetGlobalExternMin();
            Vector3 GlobalMax = chest.GetGlobalExternMax();

            card.transform.position = (GlobalMin + GlobalMax) * .5f;

            float miscFactor = 1.1388888f;
            card.transform.localScale = new Vector3((GlobalMax.x - GlobalMin.x) * miscFactor, (GlobalMax.y - GlobalMin.y) * miscFactor, 1.0f);

            // Stored by column power so PrepareCards can destroy it at the next opening.
            m_LTemporaryCard[chest.columnPower] = card;

            return card;
        }

        /// <summary>
        /// The card is placed 3 units in front of the transfer, stored after the chest slots, then
        /// slides left by a third of a column width with an elastic ease over 0.6 seconds.
        /// </summary>
        private void CreateCardOnTransfoForAddition(BkTransfo2 transf, int Value)
        {
            Vector3 pos = transf.GetPos();
            pos.z -= 3;  //Bring in front of the footprint

            GameObject card = transf.CreateCardOnTransfo(GetCurrentModel().GetColor(), pos, Value);

            m_LTemporaryCard[GetNbCollumn() + transf.m_ColumnPowerLow] = card;

            Vector3 deltaFinalPos = new Vector3(-(m_Level.GetCollumnWidth() / 3.0f), 0, 0);

            TalreLin.BigNumbers.Actions.ActionMoveGameObject moveAction 
                = new TalreLin.BigNumbers.Actions.ActionMoveGameObject(card, Equations.ElasticEaseOut, pos + deltaFinalPos, 0.6f);
            MActionManager.Add(moveAction);
        }

        /// <summary>
        /// The subtraction card, or borrow effect, is left entirely to ActionTransfoSubtraction,
        /// which is queued on the basket's action manager.
        /// </summary>
        private void CreateCardOnTransfoForSubtraction(BkTransfo2 transf, int Value)
        {
            ActionTransfoSubtraction aTrSub = new ActionTransfoSubtraction(m_Level, transf);

            MActionManager.Add(aTrSub);
        }

        /// <summary>
        /// Looks the counter up by the current model's name, so it follows SetCurrentModel.
        /// </summary>
        public BkCounter GetCurrentCounter()
        {
            return m_CounterMgr.GetCounter(m_CurrentModel.m_ModelName);
        }

        /// <summary>
        /// Also updates the selected counter and, when a model was found, the recognizer's stroke
        /// color.
        /// </summary>
        public void SetCurrentModel(Model _Which)
        {
            m_CurrentModel = ModelBank.GetModel(_Which);
            m_CounterMgr.SetSelectedCounter(_Which);

            if (m_CurrentModel != null && m_DrawReco != null)
            {
                m_DrawReco.m_DrawingColor = m_CurrentModel.GetColor();
            }
        }
        public ModelBase GetCurrentModel()
        {
            return m_CurrentModel;
        }

        /// <summary>
        /// Reflects the last Open call, not the content on screen.
        /// </summary>
        public bool CurrentIsAddition()
        {
            return m_LastOperationWasAddition;
        }

        /// <summary>
        /// Column count is the digit count of the total: 345 gives floor(log10 345)+1 = 3 columns,
        /// and a total of 0 keeps 1 column. The grid always has 3 lines.
        /// </summary>
        public void ComputeContentForAddition(VisuMode _VisuMode)
        {
            m_DealSubstraction = null;
            BkCounter pCounter = GetCurrentCounter();
            int h = 3;
            int w = 1;
            int Total = pCounter.GetTotalUnknown() + pCounter.GetNb();
            if (Total > 0)
            {
                w = Mathf.FloorToInt(Mathf.Log10(Total)) + 1;
            }

            m_Level.Clear();
            m_Level.Create(w, h, m_CurrentModel.m_ModelName);

            int iLine = 0;

            m_Level.AddItemInLine(iLine++, pCounter.GetNb(), true,true);

            bool bIsInMultiColor = true;
            if (m_VisuMode == VisuMode.ShowCard
                || pCounter.GetTotalUnknown() >= 100) //Multi colors are buggy on 100+ because they are split in 10 sub collumns of 10
            {
                m_Level.AddItemInLine(iLine++, pCounter.GetTotalUnknown(), true, bIsInMultiColor);
            }
            else
            {
                m_Level.AddItemInLine(iLine++, pCounter.GetNbUnknownPerColumn(), bIsInMultiColor); // compteurs, inconnus fixés
            }

            // Content must be built before SetVisuMode, which needs the tray manager it creates.
            m_Level.SetGoalValue(Total);  // pas d'emprunt
            PrepareCards(w);
            SetVisuMode(_VisuMode);
            m_Level.m_TrayMgr.SetDelayOpening(0.2f);
        }

        /// <summary>
        /// Needs m_DealSubstraction set beforehand, as OpenForSubstraction does.
        /// </summary>
        public void ComputeContentForSubstraction(VisuMode _VisuMode)
        {
            BkCounter pCounter = GetCurrentCounter();
            int h = 3;
            int w = 1;
            int Total = pCounter.GetNb();
            // With 52 items and a cost of 130 the larger value is 130, which gives 3 columns.
            int MaxTotalToShow = Mathf.Max(Total, m_DealSubstraction.m_Cost); //Enough columns for the highest number
            if (MaxTotalToShow > 0)
            {
                w = Mathf.FloorToInt(Mathf.Log10(MaxTotalToShow)) + 1;
            }

            m_Level.Clear();
            m_Level.Create(w, h, m_CurrentModel.m_ModelName);

            //Counter line
            {
                m_Level.AddItemInLine(0, pCounter.GetNb(), true, true);
            }

            //Substraction line
            //Cost line
            {
                m_Level.AddItemInLine(1, -m_DealSubstraction.m_Cost, true, true);
            }

            {
                // Goal is items minus cost: 52 - 130 gives -78.
                m_Level.SetGoalValue(Total - m_DealSubstraction.m_Cost);
            }

            PrepareCards(w);

            SetVisuMode(_VisuMode);

            m_Level.m_TrayMgr.SetDelayOpening(.5f);
        }

        /// <summary>
        /// Destroys the previous opening's cards, then rebuilds both lists at full size filled with
        /// null and false, so they can be indexed directly by slot.
        /// </summary>
        private void PrepareCards(int NbColumn)
        {
            if (m_LTemporaryCard != null)
            {
                for (int i = 0; i < m_LTemporaryCard.Count; ++i)
                {
                    if (m_LTemporaryCard[i] != null)
                    {
                        UnityEngine.Object.Destroy(m_LTemporaryCard[i]);
                    }
                }
            }

            // 2*w-1 card slots: 3 columns give 5.
            m_LTemporaryCard = new List<GameObject>(NbColumn * 2 - 1);
            m_LLetterComplete = new List<bool>(NbColumn);
            for (int i = 0; i < NbColumn * 2 - 1; ++i)
            {
                m_LTemporaryCard.Add(null);
            }
            for (int i = 0; i < NbColumn; ++i)
            {
                m_LLetterComplete.Add(false);
            }
        }

        public BkLevel GetLevel() {
            return m_Level;
        }

        /// <summary>
        /// Number of complete columns; Update and OnGUI compare it with the list size to tell
        /// whether work remains.
        /// </summary>
        private int GetNbLetterDrawned()
        {
            int Result = 0;

            for(int i=0; i< m_LLetterComplete.Count; ++i)
            {
                if( m_LLetterComplete[i] )
                {
                    Result += 1;
                }
            }

            return Result;
        }

        public Vector3 GetPosition()
        {
            return gameObject.transform.position;
        }
        /// <summary>
        /// The background's local scale, used here as its size.
        /// </summary>
        public Vector3 GetSize()
        {
            return m_Background.transform.localScale;
        }

        public int GetNbCollumn()
        {
            return m_Level.m_TrayMgr.m_NbColumn;
        }

        /// <summary>
        /// Records the request time used by IsOpenOrAskedToOpen.
        /// </summary>
        public void AskToOpen()
        {
            m_IsAskedToOpen = true;
            m_TimeAskedToOpen = Time.time;
        }
        /// <summary>
        /// A request asked at time 10 counts as open until time 15, unless Open_LL clears it first.
        /// </summary>
        public bool IsOpenOrAskedToOpen()
        {
            if (m_IsAskedToOpen && Time.time < m_TimeAskedToOpen + 5.0f)
            {
                return true;
            }

            return m_IsOpen;
        }
        /// <summary>
        /// Open only counts 0.5 seconds after Open_LL, so state set right after opening reads as
        /// closed for that short time.
        /// </summary>
        public bool IsOpen()
        {
            return m_IsOpen && Time.time > m_LastTimeOpening + 0.5f;
        }

        /// <summary>
        /// Clears open state at once, then queues the slide out and, for a deal with a manager, the
        /// item transfer, payout and deal closing, followed by the callback and counter restore.
        /// </summary>
        public void Close()
        {
            SoundMgr.PlaySoundOnCam("Sound/BasketClose", 0.3f);

            m_IsOpen = false;
            m_IsClosing = true;

            m_ButtonVisuMode.SetVisible(false);
            ComputeTargetPos(m_IsOpen);

            for (int i = 0; i < m_ADrawLetter.Length; ++i)
            {
                m_ADrawLetter[i].Close();
            }

            m_DrawReco.Clear();

            var ShowBut = new TalreLin.BigNumbers.Actions.ActionDelegate();
            ShowBut.StartActionEvent += delegate {
                TalreLin.BigNumbers.Core.UI.ButGoToMap.SetVisible(true);
            };
            m_ActClose = new TalreLin.BigNumbers.Actions.ActionParallel();
            // Slides x from its current value to the closed target along m_Curve over 0.5 seconds.
            m_ActCurve = new ActionInterpolateCurve(m_Curve, transform.localPosition.x, m_TargetBackgroundPos.x, 0.5f);

            // The sign's world and local positions are captured when the slide starts, so it can
            // be held in place during the slide and moved back afterwards.
            m_ActCurve.m_StartAction += delegate
            {
                m_SignNegSubstractGlobalPosition = m_SignNegSubstract.transform.position;
                m_SignNegSubstractLocalPosition = m_SignNegSubstract.transform.localPosition;
            };

            m_ActCurve.m_UpdateValue += delegate
            {
                Vector3 pos = transform.localPosition;
                pos.x = m_ActCurve.GetValue();
                transform.localPosition = pos;

                //Keep subtraction item position on the same place than the background
                if (m_DealSubstraction != null && m_DealSubstraction.dealManager != null)
                {
                    // While the background slides away the sign is pinned to its world position;
                    // past 80% of the slide all counters are hidden, once, unless they are already
                    // pushed.
                    m_SignNegSubstract.transform.position = m_SignNegSubstractGlobalPosition;

                    //Hide counters
                    if (m_ActCurve.GetProgression() > 0.80f && !BkCounterMgr.Inst.HasPushCounters())
                    {
                        BkCounterMgr.Inst.PushHideAllCounters();
                    }
                }

            };

            m_ActClose.AddAction(m_ActCurve);

            // Runs alongside the slide: a 0.4 second wait, then the background is hidden, then the
            // deal steps.
            var AQueue = new TalreLin.BigNumbers.Actions.ActionSerie();

            // un petit temps avant de fermer le stage
            AQueue.AddAction(new TalreLin.BigNumbers.Actions.ActionWait(0.4f));

            var AHideBack = new TalreLin.BigNumbers.Actions.ActionDelegate();
            AHideBack.StartActionEvent += delegate
            {
                ShowBackround(false);
            };
            AQueue.AddAction(AHideBack);

            // Deal steps run only for a deal attached to a manager; an addition or a deal without
            // a manager goes straight to the callback and the end steps.
            if (m_DealSubstraction != null && m_DealSubstraction.dealManager != null)
            {
                switch (m_DealSubstraction.m_Dealer)
                {
                    // For these three dealers the paid items fly to the DiamondStage's Aubergine
                    // and no new item is created.
                    case MarketDeal.Dealer.Diam:
                    case MarketDeal.Dealer.House:
                    case MarketDeal.Dealer.Casino:

                        ActionDelegate StartParticuleMove = new ActionDelegate();
                        StartParticuleMove.StartActionEvent += delegate
                        {
                            float DtStart = 0;
                            for (int i = 0; i < m_DealSubstraction.m_SubstractedItems.Count; ++i)
                            {
                                ItemBase item = m_DealSubstraction.m_SubstractedItems[i];
                                // Null or no longer alive items are reported and skipped, and they
                                // do not advance the start delay.
                                if(item == null)
                                {
                                    BugFix.Report("ActionCostToDealerAnimation#StartActionEvent (Diam/House/Casino) Item is null for " + m_DealSubstraction.m_Dealer.ToString() +" " + i.ToString());
                                    continue;
                                }

                                if ( !item.isAlive())
                                {
                                    BugFix.Report("ActionCostToDealerAnimation#StartActionEvent (Diam/House/Casino) Item is not alive for " + m_DealSubstraction.m_Dealer.ToString() + " " + i.ToString());
                                    continue;
                                }

                                // Each item is moved under Aubergine's parent so the local start
                                // and end positions share one space; physics is turned off so the
                                // moves are not disturbed.
                                item.gameObject.transform.parent = ScTreasure.Inst.GetStage<DiamondStage>().Aubergine.gameObject.transform.parent;
                                item.ActivatePhysic(false);
                                item.SetIsInBasket(true);

                                // Items leave 0.2 seconds apart, the first after 0.2 seconds; the
                                // sound depends on whether the deal has a cost model.
                                DtStart += 0.2f;

                                if ( m_DealSubstraction.m_ModelNameCost != default(Model) )
                                    StartCoroutine(AnimationUtils.PlaySoundDelayed(DtStart, "Sound/MoveToCounter3",0.6f));
                                else
                                    StartCoroutine(AnimationUtils.PlaySoundDelayed(DtStart, "Sound/CoinToCounter",0.8f));

                                Vector3 startPos = item.gameObject.transform.localPosition;
                                Vector3 endPos = ScTreasure.Inst.GetStage<DiamondStage>().Aubergine.gameObject.transform.localPosition;
                                Vector3 halfPos = endPos;
                                // Arc peak: 1 to 3 units above the higher of the start and end
                                // points, at a fifth of the start x.
                                halfPos.y = Mathf.Max(endPos.y, startPos.y) + UnityEngine.Random.Range(1f, 3f);
                                halfPos.x = startPos.x / 5.0f;

                                // Two chained 0.4 second moves through the peak, with the item
                                // shrunk to a third of its size during the second one.
                                StartCoroutine(AnimationUtils.Move(DtStart, item.gameObject.transform, startPos, halfPos, 0.4f, Equations.SineEaseOut, Equations.CubicEaseOut, false, true));
                                StartCoroutine(AnimationUtils.Move(DtStart + 0.4f, item.gameObject.transform, halfPos, endPos, 0.4f, Equations.CubicEaseOut, Equations.CubicEaseIn, true, false));
                                StartCoroutine(AnimationUtils.Scale(DtStart + 0.4f, item.gameObject.transform, item.gameObject.transform.localScale.x, item.gameObject.transform.localScale.x / 3.0f, 0.4f, Equations.QuartEaseIn, Equations.QuartEaseIn, Equations.Linear));
                            }
                        };

                        ActionDelegate HasReceiveItems = new ActionDelegate();
                        HasReceiveItems.StartActionEvent += delegate
                        {
                            m_DealSubstraction.dealManager.DealHasBeenValidatedAndClosed(m_DealSubstraction);
                        };

                        ActionDelegate DealerMoveNegSignIn = new ActionDelegate();
                        DealerMoveNegSignIn.StartActionEvent += delegate
                        {
                            StartCoroutine(AnimationUtils.Move(m_SignNegSubstract.transform, m_SignNegSubstract.transform.localPosition, m_SignNegSubstractLocalPosition, 0.5f, Equations.Linear, Equations.Linear));
                        };
                        DealerMoveNegSignIn.EndActionEvent += delegate
                        {
                            m_SignNegSubstract.transform.Find("Minus").gameObject.SetActive(true);
                        };

                        AQueue.AddAction(StartParticuleMove);

                        // Waits (n-1)*0.2+0.8 seconds for n paid items: 5 items give 1.6 seconds.
                        AQueue.AddAction(new TalreLin.BigNumbers.Actions.ActionWait((m_DealSubstraction.m_SubstractedItems.Count - 1) * 0.2f + 0.8f));

                        // The sign moves back to its captured local position over 0.5 seconds, and
                        // its Minus child is shown when that move ends.
                        AQueue.AddAction(DealerMoveNegSignIn);

                        AQueue.AddAction(HasReceiveItems);

                        AQueue.AddAction(new TalreLin.BigNumbers.Actions.ActionWait(0.5f));

                        break;


                    // Other dealers receive the paid items at the dealer's cost position, then pay
                    // the gain back as new items.
                    default:

                        ActionDelegate StartParticuleMove2 = new ActionDelegate();
                        StartParticuleMove2.StartActionEvent += delegate
                        {
                            float DtStart = 0;
                            for (int i = 0; i < m_DealSubstraction.m_SubstractedItems.Count; ++i)
                            {
                                ItemBase item = m_DealSubstraction.m_SubstractedItems[i];
                                item.gameObject.transform.parent = m_DealSubstraction.m_DealerCostPosition.gameObject.transform.parent;
                                item.ActivatePhysic(false);
                                item.SetIsInBasket(true);

                                DtStart += 0.2f;

                                if ( m_DealSubstraction.m_ModelNameCost != default(Model) )
                                    StartCoroutine(AnimationUtils.PlaySoundDelayed(DtStart, "Sound/MoveToCounter3", 0.6f));
                                else
                                    StartCoroutine(AnimationUtils.PlaySoundDelayed(DtStart, "Sound/CoinToCounter", 0.8f));

                                Vector3 startPos = item.gameObject.transform.localPosition;
                                Vector3 endPos = m_DealSubstraction.m_DealerCostPosition.localPosition;
                                Vector3 halfPos = endPos;
                                halfPos.y = Mathf.Max(endPos.y, startPos.y) + UnityEngine.Random.Range(1f, 3f);
                                halfPos.x = startPos.x / 3.0f;

                                // Same two-part arc as above, but the peak x is a third of the
                                // start x.
                                StartCoroutine(AnimationUtils.Scale(DtStart + 0.4f, item.gameObject.transform, item.gameObject.transform.localScale.x, item.gameObject.transform.localScale.x / 3.0f, 0.4f, Equations.QuartEaseIn, Equations.QuartEaseIn, Equations.Linear));
                                StartCoroutine(AnimationUtils.Move(DtStart, item.gameObject.transform, startPos, halfPos, 0.4f, Equations.SineEaseOut, Equations.CubicEaseOut, false, true));
                                StartCoroutine(AnimationUtils.Move(DtStart + 0.4f, item.gameObject.transform, halfPos, endPos, 0.4f, Equations.CubicEaseOut, Equations.CubicEaseIn, true, false));
                            }
                        };

                        ActionDelegate generateGain = new ActionDelegate();
                        generateGain.StartActionEvent += delegate
                        {
                            float DtStart = 0;

                            // Splits the gain into items: each pass creates one item whose value
                            // is BkMathFunc.GetColumn of what remains, and moves iRemain forward
                            // by GetValueOfColumn of that value, until the whole gain is covered.
                            for (int iRemain = 0; iRemain < m_DealSubstraction.m_Gain; )
                            {

                                ModelBase model = ModelBank.GetModel(m_DealSubstraction.m_ModelNameGain);

                                int value = BkMathFunc.GetColumn(m_DealSubstraction.m_Gain - iRemain);

                                iRemain += BkMathFunc.GetValueOfColumn(value);


                                // Items of the gain model start at the dealer's position, outside
                                // the basket and without physics.
                                ItemBase newItem = model.CreateItem(m_DealSubstraction.m_DealerCostPosition.gameObject.transform.parent.gameObject, m_SignNegSubstract.transform.position, value, ItemBase.ModelType.Positiv);
                                newItem.gameObject.transform.localPosition = m_DealSubstraction.m_DealerPosition.localPosition;
                                newItem.ActivatePhysic(false);
                                newItem.SetIsInBasket(false);
                                newItem.gameObject.SetActive(true);

                                // Each gained item starts 0.1 to 0.3 seconds after the previous
                                // one.
                                DtStart += UnityEngine.Random.Range(.1f, .3f);

                                if (m_DealSubstraction.m_ModelNameCost != default(Model))
                                    StartCoroutine(AnimationUtils.PlaySoundDelayed(DtStart, "Sound/MoveToCounter3", 0.6f));
                                else
                                    StartCoroutine(AnimationUtils.PlaySoundDelayed(DtStart, "Sound/CoinToCounter", 0.8f));

                                Vector3 startPos = m_DealSubstraction.m_DealerPosition.localPosition;

                                Vector3 endPos = m_DealSubstraction.m_DealerGainPosition.localPosition;
                                endPos.x += UnityEngine.Random.Range(-0.5f, 0.5f);

                                Vector3 halfPos = endPos;
                                // The sign flip places the peak x always halfway between start and
                                // end: start 4 and end 0 give 0 + 1*4/2 = 2, start 0 and end 4
                                // give 4 - 4/2 = 2; the peak rises 2 to 3 units above the dealer.
                                float dx = endPos.x - startPos.x;
                                float sign = endPos.x < startPos.x ? 1.0f : -1.0f;
                                dx = Mathf.Abs(dx);
                                halfPos.x = endPos.x + sign * dx / 2.0f;
                                halfPos.y = m_DealSubstraction.m_DealerPosition.localPosition.y + UnityEngine.Random.Range(2f, 3f);

                                // Gold items go straight to the gain spot with a bounce in 1
                                // second; others hop through the peak first.
                                if (m_DealSubstraction.m_Dealer != MarketDeal.Dealer.Gold)
                                {
                                    StartCoroutine(AnimationUtils.Move(DtStart, newItem.gameObject.transform, startPos, halfPos, 0.3f, Equations.CubicEaseOut, Equations.ExpoEaseOut, false, true));
                                    StartCoroutine(AnimationUtils.Move(DtStart+0.50f, newItem.gameObject.transform, halfPos, endPos, 0.70f, Equations.CubicEaseOut, Equations.BounceEaseOut, false, true));
                                }
                                else
                                {
                                    StartCoroutine(AnimationUtils.Move(DtStart, newItem.gameObject.transform, startPos, endPos, 1.0f, Equations.CubicEaseOut, Equations.BounceEaseOut, false, true));
                                }
                                
                                // A tap sends the gained item to the basket; the handler then
                                // unsubscribes itself.
                                newItem.OnTouchUpEvent += ItemGainedClicked;
                            }

                        };

                        ActionDelegate HasReceiveItems2 = new ActionDelegate();
                        HasReceiveItems2.StartActionEvent += delegate
                        {
                            m_DealSubstraction.dealManager.DealHasBeenValidatedAndClosed(m_DealSubstraction);
                        };

                        ActionDelegate DealerMoveNegSignIn2 = new ActionDelegate();
                        DealerMoveNegSignIn2.StartActionEvent += delegate
                        {
                            StartCoroutine(AnimationUtils.Move(m_SignNegSubstract.transform, m_SignNegSubstract.transform.localPosition, m_SignNegSubstractLocalPosition, 0.5f, Equations.Linear, Equations.Linear));
                        };

                        DealerMoveNegSignIn2.EndActionEvent += delegate
                        {
                            m_SignNegSubstract.transform.Find("Minus").gameObject.SetActive(true);
                        };

                        AQueue.AddAction(StartParticuleMove2);

                        AQueue.AddAction(new TalreLin.BigNumbers.Actions.ActionWait((m_DealSubstraction.m_SubstractedItems.Count - 1) * 0.2f + 0.8f));

                        // An extra second after the paid items land before the gain appears.
                        AQueue.AddAction(new TalreLin.BigNumbers.Actions.ActionWait(1f));

                        AQueue.AddAction(generateGain);

                        AQueue.AddAction(DealerMoveNegSignIn2);

                        AQueue.AddAction(new TalreLin.BigNumbers.Actions.ActionWait(0.3f));

                        AQueue.AddAction(HasReceiveItems2);

                        AQueue.AddAction(new TalreLin.BigNumbers.Actions.ActionWait(0.5f));

                        break;
                }
            }

            // The callback runs after the deal steps and before m_IsClosing is cleared.
            if (m_CallBackOnClose != null )
            {
                var CallBack = new TalreLin.BigNumbers.Actions.ActionDelegate();
                CallBack.StartActionEvent += delegate
                {
                    m_CallBackOnClose();
                };

                AQueue.AddAction(CallBack);
            }

            var AEndEvent = new TalreLin.BigNumbers.Actions.ActionDelegate();

            AEndEvent.StartActionEvent += delegate
            {
                m_IsClosing = false;
            };
            AQueue.AddAction(AEndEvent);

            // The map button comes back only at the end of the queue, after the callback.
            AQueue.AddAction(ShowBut);

            var ActionHideLeft = new TalreLin.BigNumbers.Actions.ActionDelegate();

            // Undoes the counter hiding pushed during the slide; this runs last in the queue.
            ActionHideLeft.StartActionEvent += delegate
            {
                BkCounterMgr.Inst.PopHideAllCounters();
            };
            AQueue.AddAction(ActionHideLeft);

            m_ActClose.AddAction(AQueue);
            MActionManager.Add(m_ActClose);

            // Tells the counter the basket is closing; a missing counter is reported once instead.
            if (GetCurrentCounter())
            {
                GetCurrentCounter().BasketIsClosing();
            }
            else
            {
                BugFix.ReportOnce("ActionBasketFinal_StartAction_Close", "Current Counter is null (" + m_CurrentModel.m_ModelName.ToString() + ")");
            }

            m_LastCurrentCounterWhenClosing = GetCurrentCounter();

            if (ScTreasure.Inst)
            {
                m_LastStage = ScTreasure.Inst.GetCurrentStage();
            }
        }

        /// <summary>
        /// One-shot handler for gained items.
        /// </summary>
        private void ItemGainedClicked(Touchable touchable)
        {
            ItemBase item = touchable as ItemBase;
            item.SendToBasket();
            item.OnTouchUpEvent -= ItemGainedClicked;
        }

        /// <summary>
        /// Returns false, so IsManualOpeningClosingPossible is false whenever the basket is open.
        /// </summary>
        private bool ManualCloseIsPossible()
        {
            return false;
        }
        /// <summary>
        /// Manual opening needs an idle action queue, a stage other than the market and diamond
        /// stages checked here, and at least one unknown item of the current model.
        /// </summary>
        private bool ManualOpenIsPossible()
        {
            if (MActionManager.GetNbAction() > 0)
            {
                return false;
            }

            if (ScTreasure.Inst.GetCurrentStage() == ScTreasure.StageChoice.Market
                || ScTreasure.Inst.GetCurrentStage() == ScTreasure.StageChoice.Market2
                || ScTreasure.Inst.GetCurrentStage() == ScTreasure.StageChoice.Market3
                || ScTreasure.Inst.GetCurrentStage() == ScTreasure.StageChoice.Market4
                || ScTreasure.Inst.GetCurrentStage() == ScTreasure.StageChoice.Market5
                || ScTreasure.Inst.GetCurrentStage() == ScTreasure.StageChoice.Diamond
                )
            {
                return false;
            }

            if (BkCounterMgr.Inst.GetNbUnknownItem(m_CurrentModel.m_ModelName) == 0)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Answers for closing while open and for opening while closed.
        /// </summary>
        public bool IsManualOpeningClosingPossible()
        {
            if (m_IsOpen)
            {
                return ManualCloseIsPossible();
            }
            else
            {
                return ManualOpenIsPossible();
            }
        }

        /// <summary>
        /// Shared opening step, called after the content is built: it sets the open state, resets
        /// the draw areas and item effects, and queues the slide in and the subtraction visuals;
        /// the answer order is rebuilt at the end.
        /// </summary>
        public void Open_LL()
        {
            SoundMgr.PlaySoundOnCam("Sound/BasketOpen", 0.3f);

            m_WasOpenOnce = true;

            m_IsOpen = true;

            m_IsAskedToOpen = false;

            m_FinalActionIsStarted = false;

            ComputeTargetPos(m_IsOpen);

            // Starts the 0.5 second window during which IsOpen is false and transfers wait.
            m_LastTimeOpening = Time.time;

            for (int i = 0; i < m_ADrawLetter.Length; i++)
            {
                m_ADrawLetter[i].HideDrawArea();
            }

            // Calling with zero elapsed time puts every item at the start of its wiggle before the
            // slide.
            FX_BasketMove(0, 1);

            // Reopening during a close aborts the close sequence, so its remaining steps, the deal
            // steps and the callback among them, do not run.
            if (m_ActClose != null)    // si on vient de prendre un objet
            {
                m_ActClose.Abort();
                m_ActClose = null;
            }

            ShowBackround(true);

            ButGoToMap.SetVisible(false);

            if (m_ActionBubbleGoToBasket != null)
            {
                m_ActionBubbleGoToBasket.HideBubble();
            }


            var AParallel = new TalreLin.BigNumbers.Actions.ActionParallel();

            // In subtraction a bubble showing the deal cost starts from the touch point, turned
            // into world space, and runs alongside the slide.
            if (!m_LastOperationWasAddition)
            {
                Vector3 pos = GetMyTouchPosition();

                pos = Camera.main.ScreenToWorldPoint(pos);

                m_ActionBubbleGoToBasket = new ActionBubbleGoToBasket(m_DealSubstraction.m_Cost, GetCurrentModel().GetColor(), GetCurrentCounter(), pos);
                AParallel.AddAction(m_ActionBubbleGoToBasket);
            }

            var ASerie = new TalreLin.BigNumbers.Actions.ActionSerie();

            // Subtraction delays the slide by one second, for the bubble.
            if (!m_LastOperationWasAddition)
            {
                ASerie.AddAction(new TalreLin.BigNumbers.Actions.ActionWait(1.0f));
            }

            var AParallelCurve = new TalreLin.BigNumbers.Actions.ActionParallel();

            // Addition slides with m_Curve, subtraction with m_CurveSimple; both take 0.5 seconds
            // to the open target.
            AnimationCurve pCurve = m_LastOperationWasAddition ? m_Curve : m_CurveSimple;

            m_ActCurve = new ActionInterpolateCurve(pCurve, transform.localPosition.x, m_TargetBackgroundPos.x, 0.5f);

            m_ActCurve.m_UpdateValue += delegate
            {
                Vector3 pos = transform.localPosition;
                pos.x = m_ActCurve.GetValue();

                transform.localPosition = pos;
            };


            var AWaitAfterCurve = new TalreLin.BigNumbers.Actions.ActionSerie();
            AWaitAfterCurve.AddAction(new TalreLin.BigNumbers.Actions.ActionWait(0.2f));

            var AParticle = new ActionDelegate();
            // Gives the action FX_BasketMove's still-moving result, measured from the opening time
            // with a base duration of 1.6 seconds.
            AParticle.DoActionEvent += delegate
            {
                return FX_BasketMove(Time.time - m_LastTimeOpening, 1.6f);
            };
            AWaitAfterCurve.AddAction(AParticle);


            // Subtraction also shows its crates and sign through ActionBasketShowSubtract, 0.7
            // seconds into the slide.
            if (!m_LastOperationWasAddition)
            {
                var BKShowSubstractionBulles = new TalreLin.BigNumbers.Actions.ActionSerie();
                BKShowSubstractionBulles.AddAction(new TalreLin.BigNumbers.Actions.ActionWait(0.7f));
                BKShowSubstractionBulles.AddAction(new ActionBasketShowSubtract(this));
                BKShowSubstractionBulles.AddAction(AParticle);
                AParallelCurve.AddAction(BKShowSubstractionBulles);
            }

            AParallelCurve.AddAction(m_ActCurve);
            AParallelCurve.AddAction(AWaitAfterCurve);

            ASerie.AddAction(AParallelCurve);

            AParallel.AddAction(ASerie);

            MActionManager.Add(AParallel);

            // Built after the content, so the order covers the trays just created.
            PrepareOrderOfAnswer();

            // The mode button shows in ShowCard, or in ShowElt when m_ButtonVisuModeIsVisible
            // allows it.
            if (m_VisuMode == VisuMode.ShowCard || m_ButtonVisuModeIsVisible)
            {
                m_ButtonVisuMode.SetVisible(true);
            }
            else
            {
                m_ButtonVisuMode.SetVisible(false);
            }
        }

        /// <summary>
        /// Every tray in the new order goes back to waiting with zero wrong answers, and writing
        /// restarts at index 0.
        /// </summary>
        private void PrepareOrderOfAnswer()
        {
            m_LTrayOrderForWriting = BkBasketFunc.ComputeOrderOfAnswer(this);

            for (int i = 0; i < m_LTrayOrderForWriting.Count; ++i)
            {
                m_LTrayOrderForWriting[i].m_AnswerState = BkTrayBase.AnswerState.WaitForReco;
                m_LTrayOrderForWriting[i].m_NbFalseAnswer = 0;
            }

            m_CurrentOrderForWritting = 0;
        }

        /// <summary>
        /// Switches the basket collider and the background's renderers and colliders together;
        /// renderers named ButtonSwitchMode are left as they are.
        /// </summary>
        private void ShowBackround(bool _b)
        {
            GetComponent<Collider>().enabled = _b;
            m_Background.GetComponent<MeshRenderer>().enabled = _b;
            m_Background.GetComponent<Collider>().enabled = _b;

            foreach (MeshRenderer tMeshRenderer in m_Background.GetComponentsInChildren<MeshRenderer>())
            {
                if (tMeshRenderer.name != "ButtonSwitchMode")
                {
                    tMeshRenderer.enabled = _b;
                }
            }

            //Do not show the chest 0 when closing the basket
            if (!_b && m_Level != null && m_Level.m_TrayMgr != null)
            {
                // When hiding, chest 0 is hidden too, if the level has one.
                BkTrayChest chest = m_Level.m_TrayMgr.GetChest(0);
                if(chest != null)
                {
                    chest.HideChest();
                }
            }
        }

        /// <summary>
        /// Order matters: the content is built before Open_LL, which reads the trays, and the close
        /// callback is stored last.
        /// </summary>
        public void OpenForAddition(VisuMode _VisuMode, GuideMode _GuideMode, Action _CallBackOnClose = null)
        {
            for (int i = 0; i < m_ANumberDrawMgr.Length; i++)
            {
                m_ADrawLetter[i].m_LinkedTray = null;
            }

            // Opening for addition marks the counting panel tutorial step as understood.
            if (TutoManager.Instance != null)
            {
                TutoManager.Instance.m_TutoClicPosition_OpenCountingPanel.SetUnderstood(true);
            }

            m_LastOperationWasAddition = true;
            m_GuideMode = _GuideMode;
            ComputeContentForAddition(_VisuMode);
            Open_LL();

            m_SignNegSubstract.SetActive(false);
            m_SignPlus.SetActive(true);

            Vector3 delta = m_SignPlus.transform.localPosition;
            // x moves linearly with the aspect ratio: -3.62 at 1.333 and about -5.38 at 1.7777778.
            delta.x = -3.62f - 1.76f * (Camera.main.aspect - 1.333f) / (1.7777778f - 1.3333f);
            m_SignPlus.transform.localPosition = delta;

            for (int i = 0; i < m_ACaisseSubstract.Length; i++)
            {
                m_ACaisseSubstract[i].SetActive(false);
            }

            m_CallBackOnClose = _CallBackOnClose;
        }

        /// <summary>
        /// Here the deal and flags are set before the content is built, and Open_LL runs last,
        /// after the crates are laid out.
        /// </summary>
        public void OpenForSubstraction(VisuMode _VisuMode, GuideMode _GuideMode, MarketDeal _Deal, Action _CallBackOnClose = null)
        {
            for (int i = 0; i < m_ANumberDrawMgr.Length; i++)
            {
                m_ADrawLetter[i].m_LinkedTray = null;
            }

            m_CallBackOnClose = _CallBackOnClose;
            m_LastOperationWasAddition = false;
            m_GuideMode = _GuideMode;
            // Must be set before ComputeContentForSubstraction, which reads its cost.
            m_DealSubstraction = _Deal; 
            m_HasDoneActionDeal = false;

            ComputeContentForSubstraction(_VisuMode);

            m_SignNegSubstract.SetActive(true);
            m_SignPlus.SetActive(false);

            Vector3 delta = m_SignNegSubstract.transform.localPosition;
            delta.x = -3.62f - 1.76f * (Camera.main.aspect - 1.333f) / (1.7777778f - 1.3333f);
            m_SignNegSubstract.transform.localPosition = delta;

            for (int i = 0; i < m_ACaisseSubstract.Length; i++)
            {
                // Crates beyond the column count are hidden; each shown crate replaces the line-1
                // tray of its column, which is deactivated.
                bool ShowColumn = i < m_Level.m_TrayMgr.m_NbColumn;
                m_ACaisseSubstract[i].SetActive(ShowColumn);

                if (ShowColumn)
                {
                    int tmpLine = 1;
                    BkTray tray = m_Level.m_TrayMgr.GetTray(i, tmpLine);
                    Vector3 TrayLocalExternMax = tray.GetLocalExternMax();
                    Vector3 TrayLocalExternMin = tray.GetLocalExternMin();

                    // Centered on the tray's local bounds, keeping the starting z captured in
                    // Start.
                    Vector3 position = (TrayLocalExternMax + TrayLocalExternMin) / 2.0f;
                    position.z = m_SubstractionBullStartingPos.z;
                    m_ACaisseSubstract[i].transform.localPosition = position;

                    // Scales so the crate sprite's larger side fits the tray's smaller side: a 2
                    // by 3 tray and a 4 by 2 sprite give 2/4 = 0.5.
                    Vector3 size = m_ACaisseSubstract[i].GetComponent<SpriteRenderer>().sprite.bounds.size;
                    float width = Mathf.Min(TrayLocalExternMax.x - TrayLocalExternMin.x, TrayLocalExternMax.y - TrayLocalExternMin.y);
                    float maxSize = Mathf.Max(size.x, size.y);
                    Vector3 newScale = new Vector3(width / maxSize, width / maxSize, 1);
                    m_ACaisseSubstract[i].transform.localScale = newScale;

                    tray.gameObject.SetActive(false);
                }
            }

            Open_LL();
        }

        public void ComputeTargetPos(bool _IsOpen)
        {
            SetTargetPos(_IsOpen);
        }

        /// <summary>
        /// Visible world width of the orthographic camera, e.g. 5 * 1.7777778 * 2 ≈ 17.78.
        /// </summary>
        private float ComputeScreenWidth()
        {
            return Camera.main.orthographicSize * (Camera.main.aspect * 2.0f);
        }

        /// <summary>
        /// Open target: x = -(screenWidth - width)/2 - extra + 0.5; with 17.78, 16 and 4 that is
        /// -0.89 - 4 + 0.5 ≈ -4.39.
        /// </summary>
        private void SetTargetPos(bool _IsOpen)
        {
            float OriginPosYWhenOpen = 0.0f;

            if (_IsOpen)
            {
                m_TargetBackgroundPos = new Vector3(-(ComputeScreenWidth() - m_TargetBackgroundScale.x) / 2.0f - m_ExtraOnLeft + 0.5f, OriginPosYWhenOpen, 0.0f);
            }
            else
            {
                // Closed target: -17.78/2 + 1.5 - 16/2 ≈ -15.39, so the right edge sits 1.5 units
                // inside the screen's left edge.
                m_TargetBackgroundPos = new Vector3(-ComputeScreenWidth() * 0.5f + 1.5f, OriginPosYWhenOpen, 0.0f);

                m_TargetBackgroundPos.x -= m_TargetBackgroundScale.x * 0.5f;
            }

            // Both targets sit at z 10.
            m_TargetBackgroundPos.z = 10.0f;
        }

        /// <summary>
        /// The flag is set before the final action is queued.
        /// </summary>
        private void CreateFinalAction()
        {
            m_FinalActionIsStarted = true;

            TalreLin.BigNumbers.Actions.ActionBase AFinalAction = ActionBasketFinal.CreateFinalAction(this);

            MActionManager.Add(AFinalAction);
        }

        /// <summary>
        /// Queued once per subtraction from Update when no negative item remains.
        /// </summary>
        private void CreateActionDoDeal()
        {
            TalreLin.BigNumbers.Actions.ActionBase AFinalAction = new ActionBasketDealComplete(this);

            MActionManager.Add(AFinalAction);
        }
        /// <summary>
        /// Drives every item's wiggle from the time since opening and reports whether any item is
        /// still moving; despite their names, the outer loop runs over columns and the inner over
        /// lines.
        /// </summary>
        public bool FX_BasketMove(float dt, float duration)
        {
            bool IsStillMoveing = false;

            for (int iRow = 0; iRow < m_Level.m_TrayMgr.m_NbColumn; ++iRow)
            {
                for (int iCol = 0; iCol < m_Level.m_TrayMgr.m_NbLine; ++iCol)
                {
                    var aTray = m_Level.m_TrayMgr.GetTray(iRow, iCol);
                    int NbItem = aTray.itemManager.CountNbItem();
                    for (int i = 0; i < NbItem; ++i)
                    {
                        // Each item gets its own duration: index 0 uses the base, 1 adds 0.7, 2
                        // adds 0.1 (14 % 13 = 1), 3 adds 0.8 (21 % 13 = 8).
                        float dt2 = duration + ((i * 7) % 13)*0.1f;
                        float perc = dt / dt2;
                        if (perc > 1.0f)
                        {
                            perc = 1.0f;
                        }
                        else
                        {
                            IsStillMoveing = true;
                        }

                        // Progress is capped at 1 and run through an elastic ease-out; the result
                        // is scaled by 8 for the item's movement.
                        float u = Interpol(Equations.ElasticEaseOut, perc, 1.0f, -1.0f, 1.0f);
                        aTray.itemManager.GetItem(i).FX_BasketMove(u * 8);
                    }
                }
            }

            return IsStillMoveing;
        }
    }
    // ==============================================================================
}
