/*
 * Runs a two-phase sequence that gathers rock stones and counts them into the basket. The first
 * phase asks the basket to open, explodes every rock through ActionRockExplose, and waits half a
 * second. When that series finishes, Update_LL runs StartAction_Part2 once. Part2 collects the
 * packer's items and each generator's collectable items and detaches each item from its owner.
 * Each item is then sent to the basket after a staggered delay, in a shuffled order. After a final
 * wait, the basket is opened for addition if it is not already open.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Core.Basket;
using System;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Stones;
using UnityEngine.UI;
using TalreLin.BigNumbers.Core.Models.Apples;

namespace TalreLin.BigNumbers.Core.Models.Stones
{
    public class ActionStoneAccountantWizz : ActionBase
    {

        ApplePacker m_Packer;
        List<StGeneratorRock> m_LGenerator;

        List<ItemBase> m_LItem;
        /// <summary>
        /// Shuffled item indices; each basket delegate takes the next one through m_Count when it
        /// fires.
        /// </summary>
        List<int> m_OrderInList;

        /// <summary>
        /// 0 while the explosion series runs; 1 once Part2 has been started.
        /// </summary>
        int m_Step = 0;
        ActionSerie m_ASerie;

        int m_Count = 0;

        /// <summary>
        /// Number of leading m_LItem entries that came from the packer rather than from a
        /// generator.
        /// </summary>
        int NbInPacker = 0;
        public ActionStoneAccountantWizz( ApplePacker _Packer, List<StGeneratorRock> _LGenerator)
        {
            m_Packer = _Packer;
            m_LGenerator = _LGenerator;
        }
        public override void StartAction()
        {
            BkBasket.Inst.AskToOpen();
            m_ASerie = new ActionSerie();
            ActionRockExplose actionRockExplode = new ActionRockExplose(m_LGenerator);
            m_ASerie.AddAction(actionRockExplode);
            m_ASerie.AddAction(new ActionWait(0.5f));
            m_ASerie.StartAction();
        }
        public void StartAction_Part2()
        {
            m_ASerie = new ActionSerie();

            m_LItem = new List<ItemBase>();
            m_LItem.AddRange(m_Packer.GetLItem());
            NbInPacker = m_LItem.Count;
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                m_LItem.AddRange(m_LGenerator[i].GetLItemToCollect());
            }
            for (int i = 0; i < m_LItem.Count; i++)
            {
                // Packer items come first in the list, so the index alone shows which owner the
                // item must leave.
                if (i < NbInPacker)
                {
                    m_Packer.ItemIsLeaving(m_LItem[i]);
                }
                else
                {
                    m_LItem[i].m_ParentGenerator.ItemIsLeaving(m_LItem[i]);
                }
            }
            m_OrderInList = new List<int>(m_LItem.Count);

            ActionParallel actionP = new ActionParallel();
            float TForOne = 0.35f;
            for (int i = 0; i < m_LItem.Count; i++)
            {
                m_OrderInList.Add(i);
                ActionSerie actionSerieOfOne = new ActionSerie();
                // Items fall into four delay slots of 0.35 s, each with up to 0.35 s of jitter.
                // For example, i = 5 gives slot 1, so it waits between 0.35 and 0.7 seconds. No
                // delay reaches 1.4 s.
                ActionWait actionOne = new ActionWait(((float)(i % 4)) * TForOne + UnityEngine.Random.Range(0, TForOne));
                actionSerieOfOne.AddAction(actionOne);

                ActionDelegate actionToBasket = new ActionDelegate();
                actionToBasket.StartActionEvent += delegate ()
                {
                    // Reads the shuffled order at fire time rather than when the delegate is
                    // built. This is why the shuffle below, done after all delegates exist, still
                    // decides which item leaves at each delay.
                    int j = m_OrderInList[m_Count++];
                    m_LItem[j].transform.localScale = Vector3.one;
                    m_LItem[j].SendToBasket();
                };

                actionSerieOfOne.AddAction(actionToBasket);
                actionP.AddAction(actionSerieOfOne);
            }    

            for (int k = 0; k < m_OrderInList.Count; k++)
            {

                int indexRandom = UnityEngine.Random.Range(0, m_OrderInList.Count);
                int indexTmp = m_OrderInList[k];
                m_OrderInList[k] = m_OrderInList[indexRandom];
                m_OrderInList[indexRandom] = indexTmp;
            }

            m_ASerie.AddAction(actionP);
            // 1.4 s, so the last stones can finish flying before the basket check.
            m_ASerie.AddAction(new ActionWait(TForOne * 4));

            ActionDelegate openTheBasket = new ActionDelegate();
            openTheBasket.StartActionEvent += delegate ()
            {
                if (!BkBasket.Inst.IsOpen())
                {
                    BkBasket.Inst.OpenForAddition(BkBasket.VisuMode.ShowCard, BkBasket.GuideMode.FullyGuided, null);
                }
            };
            m_ASerie.AddAction(openTheBasket);




            m_ASerie.StartAction();
        }
        public override bool Update_LL()
        {
            // Keeps going while the current series' Update returns true. Once the explosion series
            // ends, Part2 replaces m_ASerie with a new series. After that series also ends, the
            // action reports it is finished.
            if (m_ASerie.Update()) return true;
            if (m_Step == 0)
            {
                m_Step++;
                StartAction_Part2();
                return true;
            }
            return false;
        }
    }
}
