/*
 * Builds a parallel animation that makes a subtraction deal appear, but only when the basket has a
 * deal whose cost is not 0. Each cash box, and each card in the first tray row, is snapped at once
 * to the shared start position and then slides back to its current local position over 0.35 s.
 * Columns without a card instead keep their items pushed away through DesactivateThenActivate for
 * the same time. The snapping, and that push, happen in the constructor, so the objects jump
 * before StartAction is called.
 */
using UnityEngine;
using TalreLin.BigNumbers.Actions;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class ActionBasketShowSubtract : ActionBase
    {
        private ActionParallel animationAction = new ActionParallel();

        public ActionBasketShowSubtract(BkBasket basket)
        {
            // One duration for boxes, cards and item hiding, so all of them finish together.
            float animationLength = 0.35f;

            // Appear the subtract deal
            if (basket.m_DealSubstraction != null && basket.m_DealSubstraction.m_Cost != 0)
            {
                ActionParallel action = new ActionParallel();

                // Cash boxes
                for (int i = 0; i < basket.m_ACaisseSubstract.Length; ++i)
                {
                    // The current local position is read before snapping and becomes the target
                    // the box returns to.
                    Vector3 finalPos = basket.m_ACaisseSubstract[i].transform.localPosition;

                    basket.m_ACaisseSubstract[i].transform.localPosition = basket.m_SubstractionBullStartingPos;
                    
                    Actions.ActionMoveGameObject actionAppear1 = new Actions.ActionMoveGameObject(basket.m_ACaisseSubstract[i], Maths.InterpolateFct.Equations.SineEaseIn, finalPos, animationLength);
                    actionAppear1.m_AffectLocalPosition = true;
                    action.AddAction(actionAppear1);
                }

                // Cards or items of each column
                {
                    for (int i = 0; i < BkLevel.Inst.m_TrayMgr.m_NbColumn; ++i)
                    {
                        BkTray tray = BkLevel.Inst.m_TrayMgr.GetTray(i, 1);
                        GameObject obj = tray.cardGameObject;

                        // Columns with a card animate the card; columns without one hide each of
                        // their items instead.
                        if (obj)
                        {
                            Vector3 finalPos = obj.transform.localPosition;

                            obj.transform.localPosition = basket.m_SubstractionBullStartingPos;

                            Actions.ActionMoveGameObject actionAppear2 = new Actions.ActionMoveGameObject(obj, Maths.InterpolateFct.Equations.SineEaseIn, finalPos, animationLength);
                            actionAppear2.m_AffectLocalPosition = true;
                            action.AddAction(actionAppear2);
                        }
                        else
                        {
                            int nbItem = tray.itemManager.CountNbItem();

                            for (int j = 0; j < nbItem; ++j)
                            {
                                // Each DesactivateThenActivate moves its item to local z 100 as
                                // soon as it is constructed.
                                ActionBase actionManualVisibleParent = new DesactivateThenActivate(tray.itemManager.GetItem(j).m_GO, animationLength);

                                action.AddAction(actionManualVisibleParent);
                            }
                        }
                    }
                }

                animationAction.AddAction(action);
            }
        }

        public override void StartAction()
        {
            animationAction.StartAction();
        }

        public override bool Update_LL()
        {
            return animationAction.Update_LL();
        }
    }
}
