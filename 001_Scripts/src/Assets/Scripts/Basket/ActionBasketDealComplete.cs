/*
 * Builds, at construction, the steps that finish a subtraction deal in the basket, but only when
 * the deal exists and its cost is not 0. The steps play a register sound, then slide every cash
 * box back to the shared start position, then replace each detached Zero item with a new Positiv
 * item placed in a ring under the negative sign. Zero-type items are taken out of the first row of
 * trays and reparented into their column's box right away in the constructor. Only the movement
 * and the swap wait until the series runs. StartAction and Update_LL just forward to the inner
 * series.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.BigNumbers.Actions;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class ActionBasketDealComplete : ActionBase
    {
        /// <summary>
        /// Zero items taken out of the trays are added here after being reparented to their box.
        /// </summary>
        private List<GameObject> m_LToDestroy = new List<GameObject>();

        /// <summary>
        /// Series holding every step in order: sound, list reset, parallel box moves, then the swap
        /// delegate.
        /// </summary>
        private ActionSerie animationAction = new ActionSerie();

        private List<Models.ItemBase> newItems = new List<Models.ItemBase>();

        public ActionBasketDealComplete(BkBasket basket)
        {
            // With no deal or a cost of 0, no step is added and the trays are left untouched.
            if (basket.m_DealSubstraction != null && basket.m_DealSubstraction.m_Cost != 0)
            {
                // Clear substracted items in the deal
                basket.m_DealSubstraction.m_SubstractedItems.Clear();
                animationAction.AddAction(new Actions.ActionPlaySound("FX/caisseEnregistreuse", 0.5f, 0.2f));

                // Prepare for animation
                Actions.ActionDelegate actionDeleteDelegate = new ActionDelegate();
                actionDeleteDelegate.StartActionEvent += delegate ()
                {
                    newItems.Clear();
                };
                animationAction.AddAction(actionDeleteDelegate);
                // Move the boxes back to their starting position and take the zero items out of the trays
                Actions.ActionParallel actionDestroyParallel = new Actions.ActionParallel();
                // One pass per cash box; only indices below the tray column count also have items
                // taken out of their tray.
                for( int i = 0; i < basket.m_ACaisseSubstract.Length; ++i)
                {

                    Transform t = basket.m_ACaisseSubstract[i].transform;

                    // Every box goes to the same local start position that
                    // ActionBasketShowSubtract slides the boxes out from.
                    Vector3 targetPos = basket.m_SubstractionBullStartingPos;
                    Vector3 scale = t.transform.localScale;
                    scale.x = 0;
                    scale.y = 0;
                    // move cube
                    {
                        Actions.ActionMoveGameObject actionDestroy = new Actions.ActionMoveGameObject(t.gameObject, Maths.InterpolateFct.Equations.SineEaseIn, targetPos, 0.35f);
                        // The target is a local position, so it is applied in the box's parent
                        // space rather than in world space.
                        actionDestroy.m_AffectLocalPosition = true;
                        actionDestroyParallel.AddAction(actionDestroy);
                    }

                    // Boxes past the last tray column only move back and carry no items.
                    if (i < BkLevel.Inst.m_TrayMgr.m_NbColumn)
                    {
                        // Change items in the deal
                        BkTray t2 = BkLevel.Inst.m_TrayMgr.GetTray(i, 1);

                        int nbItems = t2.itemManager.CountNbItem();
                        List<bool> isItemChanged = new List<bool>(nbItems);

                        // First pass only marks Zero items and reparents them, so they ride along
                        // with the box. Removing them here would shift the indices still to be
                        // read.
                        for( int iItem = 0; iItem < nbItems; ++iItem)
                        {
                            Models.ItemBase it = t2.itemManager.GetItem(iItem);

                            if( it.m_ModelType == Models.ItemBase.ModelType.Zero)
                            {
                                it.transform.parent = t;

                                m_LToDestroy.Add(it.gameObject);

                                basket.m_DealSubstraction.m_SubstractedItems.Add(it);

                                isItemChanged.Add(true);

                                it.enabled = false;
                            }
                            else
                            {
                                isItemChanged.Add(false);
                            }
                        }

                        // Removal runs backwards so each removal leaves lower indices valid; with
                        // items [Zero, Pos, Zero], index 2 goes first, then index 0.
                        for( int iItem = nbItems - 1; iItem >= 0; --iItem)
                        {
                            if( isItemChanged[iItem])
                            {
                                Models.ItemBase it = t2.itemManager.GetItem(iItem);
                                t2.itemManager.RemoveItem(it);
                            }
                        }
                    }
                }
                // All boxes move together, and the swap below starts only after the whole parallel
                // group ends.
                animationAction.AddAction(actionDestroyParallel);

                // For each item in deal, create a new object in basket
                {
                    ActionDelegate actionDelegate = new ActionDelegate();
                    actionDelegate.StartActionEvent += delegate ()
                    {
                        List<Models.ItemBase> newItems = new List<Models.ItemBase>();

                        // Places items evenly on a circle of radius 0.4. With 4 items the step is
                        // π/2, giving angles 0, π/2, π and 3π/2, and z of 0.1, 0.2, 0.3 and 0.4 so
                        // they don't overlap. With no items the loop never runs and the step is
                        // unused.
                        float angleStep = 2*Mathf.PI / basket.m_DealSubstraction.m_SubstractedItems.Count;
                        float xStep = 0;
                        float yStep = 0;
                        int i = 0;
                        foreach (Models.ItemBase it in basket.m_DealSubstraction.m_SubstractedItems)
                        {
                            Vector3 targetPos = new Vector3(xStep + Mathf.Cos(angleStep * i) * 0.4f, yStep + Mathf.Sin(angleStep * i) * 0.4f, 0.1f * (i+1));

                            Transform negSign = basket.m_SignNegSubstract.transform;
                            // The new item is parented to the negative-sign object and keeps the
                            // column of the item it replaces.
                            Models.ItemBase newItem = basket.GetCurrentModel().CreateItem(negSign.gameObject, targetPos, it.m_Column, Models.ItemBase.ModelType.Positiv);
                            newItem.ActivatePhysic(false);
                            newItem.SetIsInBasket(true);

                            // destroy old item
                            GameObject.Destroy(it.gameObject);
                            newItems.Add(newItem);

                            ++i;
                        }

                        // clear all items into substractedItems and add the new items
                        basket.m_DealSubstraction.m_SubstractedItems.Clear();
                        newItems.ForEach( delegate(Models.ItemBase newItem)
                        {
                            basket.m_DealSubstraction.m_SubstractedItems.Add(newItem);
                        } );

                        // Deactivate the minus
                        Transform minusTr = basket.m_SignNegSubstract.transform.Find("Minus");
                        minusTr.gameObject.SetActive(false);
                    };
                    animationAction.AddAction(actionDelegate);
                }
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
