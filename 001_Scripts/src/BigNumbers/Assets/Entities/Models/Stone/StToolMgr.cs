using System;
using System.Linq;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Stones
{
    /// <summary>
    /// A plain class, not a component, created by StStage.Awake; its Start and ManualUpdate are
    /// called by StStage. It finds the apple packer and the accountant under the StStage object,
    /// and places and opens the accountant while few diamonds are placed.
    /// </summary>
    public class StToolMgr
    {
        /// <summary>
        /// Set only when Start runs, from StStage.Start.
        /// </summary>
        public static StToolMgr Inst;

        [SerializeField]
        public ApplePacker m_Packer;
        public int m_NbMiniLevelBeforePacker = 1;

        [SerializeField]
        public StToolAccountant m_Accountant;
        public int m_NbMiniLevelBeforeAccountant = 1;

        public void Start()
        {
            Inst = this;
        }

        public void InitializePointer()
        {
            // The search runs only while no packer is found, so later calls do nothing. Passing
            // true also finds inactive children.
            if (m_Packer == null)
            {
                GameObject _StStage = StStage.Inst.gameObject;
                if (_StStage == null)
                {
                    Utilities.BugFix.ReportOnce("StToolMgrException", "The game object StStage is not yet accessible...");
                }

                else
                {
                    m_Packer = _StStage.transform.GetComponentInChildren<ApplePacker>(true);
                    m_Accountant = _StStage.transform.GetComponentInChildren<StToolAccountant>(true);
                }
            }
        }

        public void ManualUpdate(int _CurrentMiniLevel)
        {
            // Before the game starts, no lookup happens.
            if (!ScTreasure.Inst.m_GameIsStarted)
            {
                return;
            }

            InitializePointer();




        }

        public void OpenAndMoveTools(int MiniSceneNumber)
        {
            // The accountant is offered only while the DiamondStage constellation has four or
            // fewer diamonds.
            if (ScTreasure.Inst.GetStage<DiamondStage>().GetConstellation().Diamonds.Count <= 4)
            {
                if (!m_Accountant.gameObject.activeSelf)
                {
                    m_Accountant.gameObject.SetActive(true);
                    // Setting the previous state to Closed and the new state to Buyable before
                    // LaunchStateHasChanged makes the change go from Closed to Buyable.
                    m_Accountant.m_Logic.m_StatePrec = GeneratorBase.State.Closed;
                    m_Accountant.m_Logic.m_State = GeneratorBase.State.Buyable;
                    m_Accountant.LaunchStateHasChanged();
                }
                // A percent of 1.0 puts the accountant at the right end of that scene's parallax
                // band.
                StStage.Inst.PlaceToolnMiniScene(MiniSceneNumber, m_Accountant.gameObject, 1.0f);
            }

        }

        public bool PackerIsOpen()
        {
            // Returns false when no packer has been found yet.
            return m_Packer != null && m_Packer.m_Logic.m_State == GeneratorBase.State.Opened;
        }
    }

}
