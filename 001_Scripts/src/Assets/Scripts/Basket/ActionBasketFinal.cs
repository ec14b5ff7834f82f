/*
 * Builds the closing animation of a basket and returns it for the caller to run. Each temporary
 * card is lifted above the basket, then every card flies into the current counter while shrinking.
 * The counter then receives the total, bounces twice, and the basket closes and its cards are
 * destroyed. The total, the card values weighted by column, is computed while the series is built,
 * and the spoken number is requested at that moment too, not when the series reaches that point.
 * Only the delegate steps touch the counter, the tutorial and the card list.
 */
using UnityEngine;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.App;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class ActionBasketFinal
    {
        /// <summary>
        /// Null slots in m_LTemporaryCard are skipped for movement and for the total.
        /// </summary>
        public static ActionBase CreateFinalAction(BkBasket _Bask)
        {
            BkCounter Counter = _Bask.GetCurrentCounter();

            // Sum over columns of each card's value times BkTrayMgr.ColumnBase10 of its column,
            // each term rounded to the nearest int.
            int Total2 = 0;

            ActionSerie action = new ActionSerie();

            ActionParallel actionMoveCards = new ActionParallel();
            for (int i = 0; i < _Bask.GetNbCollumn(); ++i)
            {
                if (_Bask.m_LTemporaryCard[i] != null)
                {
                    Vector3 CardPos = _Bask.m_LTemporaryCard[i].transform.position;
                    // x sets cards 2 units apart by column: with 3 columns, i = 0, 1, 2 give +3,
                    // +1 and -1. z steps by 0.1 per column so cards don't share a depth.
                    Vector3 Pos = _Bask.transform.position + new Vector3(2.0f * (-i + _Bask.GetNbCollumn() * 0.5f), CardPos.y + 3.0f, -2.0f + i * 0.1f);
                    ActionMoveGameObject action1 = new ActionMoveGameObject(_Bask.m_LTemporaryCard[i], Maths.InterpolateFct.Equations.QuadEaseInOut, Pos, 0.5f);

                    Total2 += Mathf.RoundToInt(_Bask.m_LTemporaryCard[i].GetComponent<Card>().m_Value * BkTrayMgr.ColumnBase10(i));

                    actionMoveCards.AddAction(action1);
                }
            }

            action.AddAction(actionMoveCards);
            
            // Totals below 10 are not spoken here.
            if (Total2 >= 10)
            {
                ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumber(Total2, VALROVIA.NumberSentenceToSpeech.Option.BASE);
            }

            action.AddAction(new ActionWait(0.5f));

            ActionParallel actionMoveToCounter = new ActionParallel();
            for (int i = 0; i < _Bask.GetNbCollumn(); ++i)
            {
                if (_Bask.m_LTemporaryCard[i] != null)
                {
                    ActionMoveGameObject action1 = new ActionMoveGameObject(_Bask.m_LTemporaryCard[i], Maths.InterpolateFct.Equations.QuadEaseInOut, Counter.transform.position, 0.5f);
                    actionMoveToCounter.AddAction(action1);
                    // Each card shrinks to 0.1 on x and y while it flies, in parallel with its
                    // move.
                    ActionScaleGameObject action2 = new ActionScaleGameObject(_Bask.m_LTemporaryCard[i], Maths.InterpolateFct.Equations.QuadEaseInOut, new Vector3(0.1f, 0.1f, 1), 0.5f);
                    actionMoveToCounter.AddAction(action2);
                }
            }

            action.AddAction(actionMoveToCounter);

            // Custom actions
            {
                ActionDelegate actionDelegate = new ActionDelegate();
                actionDelegate.StartActionEvent += delegate ()
                {
                    // Runs only after the cards reach the counter. For an addition it also clears
                    // the unknowns and updates the most cash ever held.
                    Counter.SetNb(Total2);
                    if (_Bask.CurrentIsAddition())
                    {
                        Counter.ClearNbUnknown();
                        ScTreasure.Inst.UpdateMaxCashEverHeld();
                    }
                    Counter.StartBouncing(0.4f);
                };
                action.AddAction(actionDelegate);
            }

            action.AddAction(new ActionWait(0.4f));

            {
                ActionDelegate actionDelegate = new ActionDelegate();
                actionDelegate.StartActionEvent += delegate ()
                {
                    // Second bounce, 0.4 s after the first, because of the wait step before it.
                    Counter.StartBouncing(0.4f);
                };
                action.AddAction(actionDelegate);
            }

            action.AddAction(new ActionWait(0.4f));

            {
                ActionDelegate actionDelegate = new ActionDelegate();
                actionDelegate.StartActionEvent += delegate ()
                {
                    // The tutorial manager may be absent, so it is checked before its flag is set.
                    if (TutoManager.Instance != null)
                    {
                        TutoManager.Instance.m_TutoClicListPosition_Counting.SetUnderstood(true);
                    }

                    _Bask.Close();
                    // Destroys every entry, then empties the list so the next use of the basket
                    // starts with no cards.
                    for (int i = 0; i < _Bask.m_LTemporaryCard.Count; ++i)
                    {
                        GameObject.Destroy(_Bask.m_LTemporaryCard[i]);
                    }
                    _Bask.m_LTemporaryCard.Clear();
                };
                action.AddAction(actionDelegate);
            }

            return action;
        }
    }
}
