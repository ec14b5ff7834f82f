/*
 * Makes the packer buyable once the game has started and the diamond constellation holds four
 * diamonds or fewer. It is a plain object rather than a component, so Start must be called to
 * publish it through Inst, and its owner must call ManualUpdate each tick. Each tick it lazily
 * finds the packer and accountant under the forest, then turns a Closed packer into Buyable and
 * notifies it.
 */
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Apples
    {
    public class AppleToolManager
        {
        public static AppleToolManager Inst = null;

        public ApplePacker m_Packer = null;
        public AppleAccountant m_Accountant = null;

        public static int m_NbTreeBeforePacker = 4;
        public static int m_NbTreeBeforeAccountant = 6;

        public void Start() { Inst = this; }

        /// <summary>
        /// Searches only while the packer is unknown, including inactive children. If the forest is
        /// absent, it reports once and retries on the next call.
        /// </summary>
        public void InitializePointer()
            {
            if (m_Packer == null)
                {
                var go = GameObject.Find("AppleStage/Forest");

                if (go == null)
                    {
                    BugFix.ReportOnce("ApToolMgrException", "The game object forest is not yet accessible...");

                    return;
                    }

                m_Packer = go.transform.GetComponentInChildren<ApplePacker>(true);
                m_Accountant = go.transform.GetComponentInChildren<AppleAccountant>(true);
                }
            }

        public void ManualUpdate(AppleGeneratorManager generatorManager)
            {
            if (ScTreasure.Inst.m_GameIsStarted == false)
                return;

            InitializePointer();

            if (m_Packer == null)
                return;

            // E.g. 3 diamonds makes a Closed packer buyable, while 5 leaves it closed.
            int diamondCountInConst = ScTreasure.Inst.GetStage<TalreLin.BigNumbers.Core.Models.Diamonds.DiamondStage>().GetConstellation().Diamonds.Count;

            if (m_Packer.m_Logic.m_State == GeneratorBase.State.Closed && diamondCountInConst <= 4)
                {
                // Previous state is recorded as Closed before switching, then the packer is told
                // its state changed.
                m_Packer.m_Logic.m_StatePrec = GeneratorBase.State.Closed;
                m_Packer.m_Logic.m_State = GeneratorBase.State.Buyable;
                m_Packer.LaunchStateHasChanged();
                }
            }

        /// <summary>
        /// False while the packer has not been found yet.
        /// </summary>
        public bool PackerIsOpen()
            {
            return m_Packer != null && m_Packer.m_Logic.m_State == GeneratorBase.State.Opened;
            }
        }
    }
