/*
 * Apple generator that spawns apples at random sources and keeps each apple's timer and state in
 * its Logic. GenerateOneItem creates one apple, preferring a source different from the last, and
 * starts it either growing or directly on the tree. LogicUpdate works in two modes. While
 * m_loading is set, it waits until the apple count matches the saved timers and then reapplies
 * them. Otherwise it snapshots every apple's timer and state into Logic each update. Opening the
 * tree makes the next GenerateToMax fill it instantly.
 */
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core.Tuto;
using TalreLin.BigNumbers.ScGame;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Apples
    {
    public class AppleTree : GeneratorBase
        {
        /// <summary>
        /// Index of the source used by the previous apple; -1 before the first.
        /// </summary>
        private int LastSourceUsed = -1;
        public override void GenerateOneItem(bool _DoImmediate)
            {
            m_Logic.m_StateLength = new System.TimeSpan(0);

            int aNum = 0;
            bool aCheck = true;
            int i = 0;
            // Draw a source up to 5 times to avoid repeating the last one. E.g. with 2 sources and
            // last = 1, five draws of 1 in a row still accept 1; with one source, index 0 is
            // always used.
            while (aCheck)
                {
                i++;
                aNum = UnityEngine.Random.Range(0, m_ASource.Length);
                aCheck = aNum == LastSourceUsed && i < 5;
                }
            LastSourceUsed = aNum;
            Vector3 aPos = m_ASource[aNum].GetNewItemLocalPosition();
            var appleItem = (AppleItem)((AppleModel)ModelBank.GetModel(Model.Apple)).CreateItem(
                    m_ASource[aNum].gameObject, 
                    aPos, 
                    0, 
                    ItemBase.ModelType.Positiv
                );

            TutoManager.Instance.m_TutoClicPosition_AppleOnTree.SetTarget(appleItem.transform);

            // Logic delay divided by the accelerator; e.g. 10 with an accelerator of 2 gives 5.
            appleItem.m_AppleGrowingDelay = m_Logic.m_AppleGrowingDelay / AppleGeneratorManager.m_AppleGrowingDelayAccelerator;
            appleItem.m_ParentGenerator = this;

            // Physics stays off while the apple hangs on the tree.
            appleItem.ActivatePhysic(false);

            if (_DoImmediate == true)
                {
                appleItem.m_State = AppleItem.State.OnTree;
                appleItem.StartStateOnTree();
                }
            else
                {
                appleItem.m_State = AppleItem.State.Growing;
                appleItem.StartStateGrowing();
                }

            m_LItem.Add(appleItem);
            }

        /// <summary>
        /// While true, LogicUpdate restores saved timers instead of saving them.
        /// </summary>
        internal bool m_loading = false;

        public override void SetInfoToGenerator   (Logic _Info)  
            {
            base.SetInfoToGenerator(_Info);
            m_Logic.m_AppleGrowingDelay = _Info.m_AppleGrowingDelay;
            }

        public override void LogicUpdate   (System.TimeSpan _TS)  
            {
            base.LogicUpdate(_TS);

            if (m_loading == true)
                {
                // Restore only once the item count equals the saved timer count. States may be
                // fewer than timers, so items without one keep their current state. If the counts
                // differ and timers exist, loading stays on for the next update.
                if (m_LItem.Count  == m_Logic.m_AppleTicks.Count)
                    {
                    int i = 0;
                    foreach (var item in m_LItem)
                        {
                        (item as AppleItem).m_StateLength = System.TimeSpan.FromTicks(m_Logic.m_AppleTicks[i]);
                        if (m_Logic.m_AppleStates.Count > i)
                            {
                            (item as AppleItem).StartState(m_Logic.m_AppleStates[i]);
                            }
                        i++;
                        }

                    m_loading = false;
                    return;
                    }
                else
                if (m_Logic.m_AppleTicks.Count == 0)
                    {
                    // With no saved timers there is nothing to restore, so loading ends at once.
                    m_loading = false;
                    return;
                    }
                }
            else
                {
                    {
                    // Rebuilt from scratch every update so index i of both lists matches the i-th
                    // apple in m_LItem.
                    m_Logic.m_AppleTicks.Clear();
                    m_Logic.m_AppleStates.Clear();
                    foreach (var item in m_LItem)
                        {
                        m_Logic.m_AppleTicks.Add((item as AppleItem).m_StateLength.Ticks);
                        m_Logic.m_AppleStates.Add((item as AppleItem).m_State);
                        }
                    }
                }
            }

        /// <summary>
        /// Set when the tree opens and consumed by the next GenerateToMax.
        /// </summary>
        private bool m_JustOpened;
        public override void StartStateOpened()
            {
            base.StartStateOpened();
            m_JustOpened = true;
            transform.Find("Clouds").GetComponent<ParticleSystem>().Play();
            SoundMgr.PlaySoundOnCam("Sound/GiftOpening", 0.4f);
            }

        /// <summary>
        /// After opening, the first fill is forced immediate so apples appear directly on the tree
        /// rather than growing; the flag is then cleared.
        /// </summary>
        public override void GenerateToMax(bool _DoImmediate)
            {
            if (m_JustOpened)
                {
                _DoImmediate = true;
                m_JustOpened = false;
                }

            base.GenerateToMax(_DoImmediate);
            }
        }
    }
