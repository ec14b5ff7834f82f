/*
 * Central game controller. Stages register with the static Inst, and Update runs a countdown that
 * waits until every required StageChoice is registered. The countdown then wires the map and
 * diamond stages into their managers, loads the profile save and enters the saved stage. After
 * that, each frame computes elapsed real time, scales it in some cases, and passes it to the bee
 * swarms, every stage's LogicUpdate, house progression, the tutorial and the action manager, while
 * fading out the start cover. SetCurrentStage switches the single visible stage and saves; saves
 * also happen on pause or focus loss.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Core.Models.Bees;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.Models.Fishes;
using TalreLin.BigNumbers.Core.Models.Gold;
using TalreLin.BigNumbers.Core.Models.Stones;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Core.UI;
using static TalreLin.BigNumbers.Maths.InterpolateFct;
using TalreLin.BigNumbers.Menus.Loading;
using TalreLin.BigNumbers.Utilities;
using Zenject;
using TalreLin.AccountServices;
using TalreLin.AccountServices.Storage;
using UnityEngine;

namespace TalreLin.BigNumbers.Core
{
    public class ScTreasure : MonoBehaviour
    {
        /// <summary>
        /// RegisterStage maps stage types onto all of these except Bee, Casino and None. Since it
        /// is the only writer of m_StageChoiceMap, those three never become keys there.
        /// </summary>
        public enum StageChoice
        {
            Map = 0,
            Apple = 1,
            Market = 2,
            Fish = 3,
            Stone = 4,
            Gold = 5,
            Diamond = 6,
            Bee = 7,
            Casino = 8,
            Market2 = 9,
            Market3 = 10,
            Market4 = 11,
            Market5 = 12,
            None = 13
        }

        /// <summary>
        /// Filled by Load through ImportDataToObj. m_LastDate is the baseline for elapsed logic
        /// time, and m_CurrentStageChoice is the stage last entered, defaulting to Apple.
        /// </summary>
        public class Logic : PersistantData_Game
        {
            public DateTime m_LastDate;
            public StageChoice m_CurrentStageChoice = StageChoice.Apple;
        }

        /// <summary>
        /// Stage lookup by exact runtime type, written only by RegisterStage, which rejects a
        /// second stage of the same type.
        /// </summary>
        private readonly Dictionary<Type, Stage> m_StageMap = new Dictionary<Type, Stage>();

        /// <summary>
        /// Stages in registration order, used to broadcast LogicStart, LogicUpdate and visibility
        /// changes.
        /// </summary>
        private readonly List<Stage> m_Stages = new List<Stage>();

        /// <summary>
        /// StageChoice-to-stage map: AllStagesReady checks it, and SetCurrentStage indexes it
        /// directly.
        /// </summary>
        private readonly Dictionary<StageChoice, Stage> m_StageChoiceMap = new Dictionary<StageChoice, Stage>();

        /// <summary>
        /// Factor for sub-second logic steps; LogicStart sets it to 1, or to 10 in the special
        /// nickname mode.
        /// </summary>
        private long m_LogicTimeMultiplicator = 1L;

        public Logic m_Logic = new Logic();

        /// <summary>
        /// Singleton handle set in Awake; stages and buttons reach the controller through it.
        /// </summary>
        public static ScTreasure Inst;

        /// <summary>
        /// Filled by Zenject injection; PersistChanges is called on it whenever the map stage is
        /// entered.
        /// </summary>
        [Inject]
        private DataStorageManager dataStorageManager;

        public Stage m_CurrentStage;
        public Stage m_CurrentStageOld;
        private int m_CountDeleteAll;
        private float m_TimeDeleteAll;

        private readonly TutoGlobal m_TutoGlobal = new TutoGlobal();
        public readonly ActionManager actionManager = new ActionManager();
        private BkBasket m_Basket;

        /// <summary>
        /// Set true only after loading and the first stage entry finish. It gates Save,
        /// Stage.Update and the save hotkey.
        /// </summary>
        public bool m_GameIsStarted;
        private bool m_SpecialModeVALROVIA;

        private Ralvania.Profiles.IProfile Profile => ProfileContextManager.Instance.Profile;

        public DiamondProgressionManager DiamondProgressionManager { get; private set; }
        public MapProgressionManager MapProgressionManager { get; private set; }
        public MapBubbleManager MapBubbleManager { get; private set; }
        public BeeSwarmManager BeeSwarmManager { get; private set; }
        public HackManager HackManager { get; private set; }
        public MapMusicManager MapMusicManager { get; private set; }
        public HouseProgressionManager HouseProgressionManager { get; private set; }

        /// <summary>
        /// Startup countdown: Start resets it to 3, and Update walks it down to -1.
        /// </summary>
        private int m_InitializationStep = 2;
        /// <summary>
        /// Awake forces this to false, so unless it is set again, Update always calls Load and
        /// Save's editor check never skips.
        /// </summary>
        public bool m_StartWithEditorParams = true;

        public GameObject m_ImageHideStart;
        public TextMesh m_LoadingTextStart;
        private SpriteRenderer[] NuageStartTab;
        /// <summary>
        /// Local positions of the first ten cover sprites, captured in Awake and restored after the
        /// fade.
        /// </summary>
        readonly List<Vector3> ListStartNuagePos = new List<Vector3>();
        float StartTransNuage;

        /// <summary>
        /// StageChoice values that may stay unregistered without blocking startup. Bee and Casino
        /// are never registered, so startup completes only if both are listed here.
        /// </summary>
        public List<StageChoice> nonIntegratedStages;

        /// <summary>
        /// Called by each Stage in its Start. It adds the stage once per runtime type and maps that
        /// type to a StageChoice through the typeof checks. It then files the stage's bee swarms
        /// with BeeSwarmManager under that choice.
        /// </summary>
        public void RegisterStage(Stage stage)
        {
            Type type = stage.GetType();
            if(!m_StageMap.ContainsKey(type))
            {
                m_Stages.Add(stage);
                m_StageMap.Add(type, stage);

                // Fallback: a type that matches none of the checks stays Apple, and the indexer
                // below then replaces any stage already stored under Apple.
                StageChoice stageChoice = StageChoice.Apple;

                if (type == typeof(AppleStage))
                {
                    stageChoice = StageChoice.Apple;
                }
                if (type == typeof(FishStage))
                {
                    stageChoice = StageChoice.Fish;
                }
                if (type == typeof(StStage))
                {
                    stageChoice = StageChoice.Stone;
                }
                if (type == typeof(GoldStage))
                {
                    stageChoice = StageChoice.Gold;
                }
                if (type == typeof(TalreLin.BigNumbers.Core.MarketStage))
                {
                    stageChoice = StageChoice.Market;
                }
                if (type == typeof(TalreLin.BigNumbers.Core.Market.Market2Stage))
                {
                    stageChoice = StageChoice.Market2;
                }
                if (type == typeof(TalreLin.BigNumbers.Core.Market.Market3Stage))
                {
                    stageChoice = StageChoice.Market3;
                }
                if (type == typeof(TalreLin.BigNumbers.Core.Market.Market4Stage))
                {
                    stageChoice = StageChoice.Market4;
                }
                if (type == typeof(TalreLin.BigNumbers.Core.Market.Market5Stage))
                {
                    stageChoice = StageChoice.Market5;
                }
                if (type == typeof(DiamondStage))
                {
                    stageChoice = StageChoice.Diamond;
                }
                if (type == typeof(MapStage))
                {
                    stageChoice = StageChoice.Map;
                }

                m_StageChoiceMap[stageChoice] = stage;

                foreach (BeeSwarm beeSwarm in stage.ArrBeeSwarm)
                {
                    BeeSwarmManager.RegisterSwarm(beeSwarm, stageChoice);
                }
            }
            else
            {
                // A second stage of an already known type is only logged: it gets no map entries
                // and its swarms are not filed.
                Debug.LogError("Stage " + stage.name + " already registered");
            }
        }

        /// <summary>
        /// Rebuilds the loading text on every call and reports whether each StageChoice is
        /// registered, is None, or is listed in nonIntegratedStages. The text shows registered
        /// choices plus excused missing ones. A missing required choice is omitted from the text
        /// and makes the result false; e.g. a missing Fish blocks startup until FishStage
        /// registers.
        /// </summary>
        private bool AllStagesReady()
        {
            bool allStagesReady = true;
            m_LoadingTextStart.text = "";

            foreach (StageChoice stageChoice in Enum.GetValues(typeof(StageChoice)))
            {
                if (!m_StageChoiceMap.ContainsKey(stageChoice))
                {
                    if (!nonIntegratedStages.Contains(stageChoice))
                    {
                        if(stageChoice != StageChoice.None)
						{
                            allStagesReady = false;
						}
                        else
                        {
                            m_LoadingTextStart.text += stageChoice + "\n";
                        }
                    }
                    else
                    {
                        m_LoadingTextStart.text += stageChoice + "\n";
                    }
                }
                else
                {
                    m_LoadingTextStart.text += stageChoice + "\n";
                }

            }

            return allStagesReady;
        }

        /// <summary>
        /// Sets Inst, creates the model bank and seeds the elapsed-time baseline. It also caches
        /// the start cover's cloud sprites before showing the cover.
        /// </summary>
        public void Awake()
        {
            Inst = this;
            m_StartWithEditorParams = false;
            
            ModelBank.Create();
            m_Logic.m_LastDate = DateTime.Now;

			NuageStartTab = m_ImageHideStart.GetComponentsInChildren<SpriteRenderer>();
			ListStartNuagePos.Clear();
            // Expects at least ten SpriteRenderers under m_ImageHideStart; only the first ten are
            // tracked and animated.
            for(int i=0;i<10;i++)
				ListStartNuagePos.Add(NuageStartTab[i].transform.localPosition);
			m_ImageHideStart.SetActive(true);
        }

        /// <summary>
        /// Finds the helper managers among this object's children, then restarts the countdown at 3
        /// with the game not started.
        /// </summary>
        public void Start()
        {
            HouseProgressionManager = GetComponentInChildren<HouseProgressionManager>();
            MapMusicManager = GetComponentInChildren<MapMusicManager>();

            HackManager = GetComponentInChildren<HackManager>();
            DiamondProgressionManager = GetComponentInChildren<DiamondProgressionManager>();
            MapProgressionManager = GetComponentInChildren<MapProgressionManager>();
            MapBubbleManager = GetComponentInChildren<MapBubbleManager>();
            BeeSwarmManager = GetComponentInChildren<BeeSwarmManager>();
            m_Basket = BkBasket.Inst;

            m_InitializationStep = 3;
            m_GameIsStarted = false;
        }

        /// <summary>
        /// While AllStagesReady is true, each frame lowers the countdown. From 3, the first ready
        /// frame gives 2, the next gives 1 and wires the managers, and the next gives 0 and loads
        /// and enters the saved stage. It then drops to -1, so logic also starts in that same
        /// frame. Once the count is negative, every frame advances logic by elapsed time and fades
        /// the start cover.
        /// </summary>
        public void Update()
        {
            if(m_InitializationStep > 0)
            {
                if(AllStagesReady())
                {
                    m_InitializationStep--;
                }
            }
            // Wiring needs MapStage and DiamondStage registered; the readiness check guarantees
            // this unless they are listed as non-integrated.
            if(m_InitializationStep == 1)
            {
                MapBubbleManager.Register(GetStage<MapStage>());
                MapProgressionManager.SetMapStage(GetStage<MapStage>());

                DiamondProgressionManager.SetDiamondStage(GetStage<DiamondStage>());
                DiamondProgressionManager.SetMapDiamondSubStage(GetStage<MapStage>().GetComponentInChildren<MapDiamondSubStage>());
                HackManager.SetDiamondStage(GetStage<DiamondStage>());
                HackManager.SetMapStage(GetStage<MapStage>());
            }
            // Load must come before PostLoad so that LogicStart and the tutorial and basket
            // post-load steps see the imported save. The stage entered is the one stored in the
            // profile status.
            if(m_InitializationStep == 0)
            {
                if (!m_StartWithEditorParams)
                {
                    Load();
                }
                PostLoad();
                SetCurrentStage(ProfileContextManager.Instance.ProfileStatusManager.Status.m_CurrentStageChoice);
                Vector3 currentPos = Camera.main.transform.localPosition;
                ProfileContextManager.Instance.m_AnalyticsMgr.StartGame();

                m_InitializationStep--;

                m_GameIsStarted = true;
            }
            if(m_InitializationStep < 0)
            {
				// Progress rises by 2 per second, so the cover fade lasts about half a second.
				StartTransNuage += Time.deltaTime * 2.0f;
				if(StartTransNuage < 1.0f)
				{
					for (int i = 0; i < 10; i++)
					{
                        // Pushes each cloud away from the camera by a fraction of its offset, so
                        // farther clouds move faster.
                        NuageStartTab[i].transform.position += (NuageStartTab[i].transform.position - Camera.main.transform.localPosition) * Time.deltaTime * 2.0f;

						// Alpha falls as progress rises, e.g. progress 0.25 gives alpha 0.75.
						Color col = new Vector4(1, 1, 1, 1f - StartTransNuage);
						NuageStartTab[i].color = col;
					}
				}
				// Fade done: hide the cover, restore the colours and the positions cached in
				// Awake, and reset progress.
				if(StartTransNuage >= 1.0f)
				{
					m_ImageHideStart.SetActive(false);
					for(int i=0;i<10;i++)
					{
						NuageStartTab[i].color = Color.white;
                        NuageStartTab[i].transform.localPosition = ListStartNuagePos[i];
					}
					StartTransNuage = 0.0f;
				}

                // Real time since the previous logic frame; the baseline then moves to now.
                TimeSpan TS = DateTime.Now.Subtract(m_Logic.m_LastDate);
                m_Logic.m_LastDate = DateTime.Now;

                // Debug jump in editor or special mode: key A, or the one-shot flag, replaces the
                // step with 20 seconds.
                if(Inst.IsModeEditorOrVALROVIA())
                {
                    if(Input.GetKeyDown(KeyCode.A) || m_TimeSpanAccelerationDebug)
                    {
                        TS = new TimeSpan(0, 0, 20);
                        m_TimeSpanAccelerationDebug = false;
                    }
                }

                // Only sub-second steps are scaled: with multiplier 10, a 16 ms frame counts as
                // 160 ms. Longer gaps, such as the 20-second jump, pass unchanged.
                if(TS.TotalSeconds < 1)
                {
                    TS = TimeSpan.FromTicks(TS.Ticks * m_LogicTimeMultiplicator);
                }

                if(BeeSwarmManager != null)
                {
                    BeeSwarmManager.LogicUpdate(TS);
                }

                // Every registered stage gets the same step, in registration order, after the bee
                // swarms and before house progression.
                m_Stages.ForEach(delegate (Stage s)
                {
                    s.LogicUpdate(TS);
                });
                HouseProgressionManager.LogicUpdate(TS);

                m_TutoGlobal.ManualUpdate();
                actionManager.Update();
            }
        
            // Debug hotkey S forces a save, bypassing the editor-params check.
            if (Inst.IsModeEditorOrVALROVIA() && m_InitializationStep < 0)
            {
                if (Input.GetKeyDown(KeyCode.S) && m_GameIsStarted)
                {
                    Save(true);
                }
            }

        }

        public void LateUpdate()
        {
            m_TutoGlobal.LateUpdate();
        }

        /// <summary>
        /// Called from PostLoad after Load. It starts the tutorial and every stage's logic, then
        /// chooses the time mode and marks the save as initialized.
        /// </summary>
        private void LogicStart()
        {
            m_TutoGlobal.ManualStart();
            m_Stages.ForEach(delegate (Stage s)
            {
                s.LogicStart();
            });

            m_LogicTimeMultiplicator = 1;
            m_SpecialModeVALROVIA = false;

            // A profile whose lowercased nickname equals this value gets tenfold logic time,
            // basket opening despite blocks, and the debug keys.
            if(Profile.Nickname.ToLower() == ("valrovia"))
            {
                m_LogicTimeMultiplicator = 10;
                BkBasket.Inst.m_Debug_CanOpenBasketIfBlocked = true;
                m_SpecialModeVALROVIA = true;
            }

            if (ProfileContextManager.Instance.ProfileStatusManager.Status.m_SaveHasBeenInited == false)
            { 
                ProfileContextManager.Instance.ProfileStatusManager.Status.m_SaveHasBeenInited = true;
            }
        }

        public bool IsModeEditorOrVALROVIA()
        {
            return m_StartWithEditorParams || m_SpecialModeVALROVIA;
        }

        /// <summary>
        /// Pausing calls the unforced Save, so nothing is written before the game has started.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log(string.Format("ApplicationPause : {0}", pauseStatus));
            if (pauseStatus)
                Save();
        }

        /// <summary>
        /// Losing focus saves the same way as pausing.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            Debug.Log(string.Format("ApplicationFocus : {0}", focusStatus));
            if (!focusStatus)
                Save();
        }
        /// <summary>
        /// Writes this controller's state into the profile status through ExportObjToData, then
        /// persists it. The force flag only bypasses the editor-params check; nothing is saved
        /// before m_GameIsStarted.
        /// </summary>
        public void Save(bool force = false)
        {
            if (!force && Inst.m_StartWithEditorParams)
            {
                return;
            }

            if(!m_GameIsStarted)
            {
                return;
            }
            
            Debug.Log("Save");
            ProfileContextManager.Instance.ProfileStatusManager.Status.ExportObjToData(this);
            ProfileContextManager.Instance.ProfileStatusManager.Save();
        }

        /// <summary>
        /// Reloads the profile status and copies it into m_Logic; it does not enter a stage.
        /// </summary>
        public void Load()
        {
            ProfileContextManager.Instance.ProfileStatusManager.Load();
            m_Logic.ImportDataToObj(ProfileContextManager.Instance.ProfileStatusManager.Status);
        }

        public void PostLoad()
        {
            LogicStart();
            m_TutoGlobal.PostLoad();
            m_Basket.PostLoad();
        }

        public static void ForceQuit()
        {
        }

        /// <summary>
        /// Switches the one visible stage: it leaves the old stage, hides all stages, then shows
        /// and enters the chosen one. It also sets the map and menu buttons, notifies bees and
        /// music on a real change, records the choice and saves. A choice with no registered stage,
        /// such as None, throws KeyNotFoundException.
        /// </summary>
        public void SetCurrentStage(StageChoice stageChoice)
        {
            // When leaving a non-map stage, calls the map stage's Focus with the previously stored
            // choice, unless that choice is the map's own.
            if((m_CurrentStage != GetStage<MapStage>()) && (m_Logic.m_CurrentStageChoice != GetStage<MapStage>().StageChoice))
            {
                GetStage<MapStage>().Focus(m_Logic.m_CurrentStageChoice);
            }
            if(m_CurrentStage != null)
            {
                m_CurrentStage.LeaveStage(stageChoice);
                // Kept so the bee and music notifications below fire only when the stage actually
                // changes.
                m_CurrentStageOld = m_CurrentStage;
            }

            ButGoToMap.SetVisible(true);
            ButGoToMenu.SetVisible(false);

            m_Stages.ForEach(delegate (Stage s)
            {
                s.SetVisible(false);
            });

            m_Logic.m_CurrentStageChoice = stageChoice;
            m_CurrentStage = m_StageChoiceMap[stageChoice];
            if(stageChoice == StageChoice.Apple)
            {
                // Gravity is set only on entering Apple; this method does not restore it for other
                // stages.
                Physics.gravity = new Vector3(0f, -20f, 0f);
            }
            if(stageChoice == StageChoice.Map)
            {
                ButGoToMap.SetVisible(false);
                ButGoToMenu.SetVisible(true);
            }
            m_CurrentStage.SetVisible(true);
            // Every stage except Gold is moved to the world origin on entry.
            if(stageChoice != StageChoice.Gold)
            {
                m_CurrentStage.transform.position = Vector3.zero;
            }
            m_CurrentStage.EnterStage();

            // Re-entering the current stage skips these notifications. The first call always sends
            // them, because m_CurrentStageOld starts null.
            if (m_CurrentStageOld != m_CurrentStage)
            {
                BeeSwarmManager.OnEnterStage(stageChoice);
                MapMusicManager.OnEnterStage(stageChoice);
            }


            ProfileContextManager.Instance.ProfileStatusManager.SetCurrentStageChoice(stageChoice);
            m_TutoGlobal.ManualUpdate();
            // This save is unforced, so it is skipped on the startup call from Update, which runs
            // before m_GameIsStarted is set.
            Inst.Save();

            // Entering the map also flushes pending storage changes through the injected manager.
            if (m_CurrentStage == GetStage<MapStage>())
            {
                dataStorageManager.PersistChanges();
            }
        }

        /// <summary>
        /// Forces a save first so the status holds the current cash, then raises MaxCashEverHeld if
        /// that cash is higher.
        /// </summary>
        public void UpdateMaxCashEverHeld()
        {
            Save(true);
            float cash = (float)ProgressionUtility.GetCash(ProfileContextManager.Instance.ProfileStatusManager.Status);
            BkCounterMgr.Inst.MaxCashEverHeld = Mathf.Max(BkCounterMgr.Inst.MaxCashEverHeld, cash);
        }

        public StageChoice GetCurrentStage()
        {
            return m_Logic.m_CurrentStageChoice;
        }

        /// <summary>
        /// Looks up by exact type, so asking for a base or derived type of a registered stage
        /// returns null, as does an unregistered type.
        /// </summary>
        public T GetStage<T>() where T : Stage
        {
            if (!m_StageMap.ContainsKey(typeof(T)))
            {
                return default(T);
            }
            return m_StageMap[typeof(T)] as T;
        }

        /// <summary>
        /// Returns null for an unregistered choice instead of throwing.
        /// </summary>
        public Stage GetStage(StageChoice stageChoice)
        {
            if (!m_StageChoiceMap.ContainsKey(stageChoice))
            {
                return null;
            }
            return m_StageChoiceMap[stageChoice];
        }

        /// <summary>
        /// One-shot request for the 20-second debug step. Update consumes and clears it only in
        /// editor or special mode.
        /// </summary>
        public bool m_TimeSpanAccelerationDebug;
    }
}
