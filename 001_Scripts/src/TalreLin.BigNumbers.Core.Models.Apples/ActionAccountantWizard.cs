/*
 * Takes every item from the apple packer and every item the generator manager offers for
 * collection, and tells each item's current holder that the item is leaving. It then builds one
 * timed series: a parallel block of delayed sends that move the items to the basket in a shuffled
 * order, a wait, and a step that opens the basket for addition if it is not already open.
 * Update_LL only advances the series built here, so StartAction must run first.
 */
using UnityEngine;
using TalreLin.BigNumbers.Actions;
using System.Collections.Generic;
using System;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Progression;

namespace TalreLin.BigNumbers.Core.Models.Apples
{
    public class ActionAccountantWizard : ActionBase
    {
        #region Private
        ApplePacker m_Packer;
		AppleGeneratorManager generatorManager;
		List<ItemBase> m_LItem;
        /// <summary>
        /// Indices into m_LItem in the order the items are sent. They are filled in sequence and
        /// then shuffled.
        /// </summary>
        List<int> m_OrderInList;
        /// <summary>
        /// Number of sends fired so far. Each send reads m_OrderInList at this position and then
        /// increments it.
        /// </summary>
        int m_Count;
        int NbInPacker;
        ActionSerie m_ASerie;

        public ActionAccountantWizard(ApplePacker _Packer, AppleGeneratorManager generatorManager)
        {
            m_Packer = _Packer;
			this.generatorManager = generatorManager;
        }


        public override void StartAction()
        {
            BkBasket.Inst.AskToOpen();

            //第ニステップ、箱とジェネレーターからフルーツデータの回収
            m_LItem = new List<ItemBase>();
            m_LItem.AddRange(m_Packer.GetLItem());
            // Counted before the generator items are appended, so indices below it are packer
            // items and the rest belong to generators.
            NbInPacker = m_LItem.Count;
            m_LItem.AddRange(generatorManager.GetLItemToCollect());

            for (int i = 0; i < m_LItem.Count; i++)
            {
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
            m_ASerie = new ActionSerie();
            ActionParallel aPar = new ActionParallel();
            float deltaWait = 0.35f;
            for (int i = 0; i < m_LItem.Count; i++)
            {
                m_OrderInList.Add(i);
                ActionSerie asItem = new ActionSerie();
                // Delay example: item 5 waits (5 % 4) * 0.35 = 0.35 s plus a random 0 to 0.35 s,
                // so the sends come in four staggered waves within about 1.4 s.
                asItem.AddAction(new ActionWait((i%4) * deltaWait + UnityEngine.Random.Range(0f, deltaWait)));
                ActionDelegate aciItem = new ActionDelegate();
                aciItem.StartActionEvent += delegate
                {
                    // The delegate ignores i and takes the next shuffled index, so items leave in
                    // shuffled order whichever timer fires first. This works because the shuffle
                    // below finishes before the series starts.
                    int ind = m_OrderInList[m_Count++];
                    m_LItem[ind].transform.localScale = Vector3.one;
                    m_LItem[ind].SendToBasket();
                };
                asItem.AddAction(aciItem);
                aPar.AddAction(asItem);
            }



            //リストをシャッフル
            for (int i = 0; i < m_OrderInList.Count; i++)
            {
                int ind = UnityEngine.Random.Range(0, m_OrderInList.Count);
                int buff = m_OrderInList[i];
                m_OrderInList[i] = m_OrderInList[ind];
                m_OrderInList[ind] = buff;
            }

            m_ASerie.AddAction(aPar);



          // Waits 1.4 s (four times deltaWait) after the last send before the basket is shown.
          m_ASerie.AddAction(new ActionWait(deltaWait * 4));
            //バスケットを出す
            ActionDelegate acOpenBasket = new ActionDelegate();
            acOpenBasket.StartActionEvent += delegate
            {
				if (BkBasket.Inst.IsOpen() == false)
				{
					BkBasket.Inst.OpenForAddition(BkBasket.VisuMode.ShowCard, BkBasket.GuideMode.FullyGuided);
				}
            };
            m_ASerie.AddAction(acOpenBasket);
           


            m_ASerie.StartAction();
        }

        public override bool Update_LL()
        {
            return m_ASerie.Update();
        }
        #endregion
    }
}
