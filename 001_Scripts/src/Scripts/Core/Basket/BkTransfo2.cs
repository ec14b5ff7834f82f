/*
 * A transformer box converts between column i and column i + 1. AddTenItems turns ten held items
 * into one pack in the higher column's tray, and AddPack puts ten unit items into the lower
 * column's tray. Created items wait in the two eject lists at the box's position until EjectPack
 * or Eject10Item queues one animated action per item on MActionManager. Update must run for those
 * actions to play. Each action moves its item into the target tray, then clears the item's
 * animation flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.BigNumbers.Core.Models;
using ItemBase = TalreLin.BigNumbers.Core.Models.ItemBase;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Maths;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class BkTransfo2 : BkTrayBase
    {
        GameObject m_GO;
        /// <summary>
        /// Items currently held in the box. AddTenItems consumes the first ten.
        /// </summary>
        public List<ItemBase> m_LItem = new List<ItemBase>();
        /// <summary>
        /// Both eject lists are cleared as soon as their actions are queued, so ContainsSomething
        /// only reports items not yet handed to an ejection action.
        /// </summary>
        public List<ItemBase> m_LPackToEject = new List<ItemBase>();
        public List<ItemBase> m_LItemToEject = new List<ItemBase>();
        private BkSlotBox m_SlotBox;

        public bool m_IsOn = false;
        public float m_ValueLow;
        public float m_ValueHigh;
        public int m_ColumnPowerLow;
        public int m_ColumnPowerHigh;
        /// <summary>
        /// Derived from the scale in Create: the inner radius is 0.8 times the scale and the outer
        /// radius is 1.5 times the scale.
        /// </summary>
        public float m_RadiusInt;
        public float m_RadiusExt;

        /// <summary>
        /// While this is true, SetOnOff changes nothing.
        /// </summary>
        public bool m_IsBlockedInModeCard = false;

        public void Create(GameObject _TransfoModel, Vector3 _Pos, float _Scale, int Column)
        {
            m_GO = CreateGameObjectTransfo(_TransfoModel, _Pos, _Scale);
            // The slot box must be found before SetOnOff, because SetOnOff opens or closes it.
            m_SlotBox = m_GO.GetComponentInChildren<BkSlotBox>();
            SetColumnPower(Column);
            SetOnOff(false);

            m_RadiusInt = _Scale * 0.8f;
            m_RadiusExt = _Scale * 1.5f;
        }

        GameObject CreateGameObjectTransfo(GameObject _TransfoModel, Vector3 _Pos, float _Scale)
        {
            var go = GameObject.Instantiate(_TransfoModel) as GameObject;
            go.transform.parent = Models.ModelBank.m_CreatedLevelDir.transform;
            // The position is set after parenting, so _Pos is relative to the created-level
            // directory.
            go.transform.localPosition = _Pos;
            go.transform.localScale = new Vector3(_Scale, _Scale, _Scale);
            return go;
        }

        public GameObject CreateCardOnTransfo(Color col, Vector3 Pos, int Value)
        {
            //Create Card
            GameObject go;
            go = CardManager.Inst.CreateWhiteCard(Value, col, true);
            {
                float e = m_RadiusInt;
                Vector3 vmin = Pos - new Vector3(e, e, 0);
                Vector3 vmax = Pos + new Vector3(e, e, 0);

                go.transform.position = Pos;
                float f = 1.5f;
                // The card spans 1.5 times the inner square. With a scale of 1, the inner radius
                // is 0.8, so the card measures 2.4 by 2.4.
                go.transform.localScale = new Vector3((vmax.x - vmin.x) * f, (vmax.y - vmin.y) * f, 1);
            }

            m_CreatedGOCard = go;

            return go;
        }

        /// <summary>
        /// Each transformer has its own action manager, so its ejections play independently of
        /// other transformers.
        /// </summary>
        public ActionManager MActionManager = new ActionManager();
        public void Update()
        {
            MActionManager.Update();
        }

        public void SetColumnPower(int i)
        {
            m_ColumnPowerLow = i;
            m_ColumnPowerHigh = i + 1;
            m_ValueLow = BkTrayMgr.ColumnBase10(i);
            m_ValueHigh = BkTrayMgr.ColumnBase10(i + 1);
        }

        public Vector3 GetPos()
        {
            return m_GO.transform.position;
        }

        public Vector3 GetGlobalInternMin()
        {
            // The inner square is the position plus or minus m_RadiusInt on x and y, with z
            // unchanged.
            Vector3 v = GetPos();
            v.x -= m_RadiusInt;
            v.y -= m_RadiusInt;
            return v;
        }

        public Vector3 GetGlobalInternMax()
        {
            Vector3 v = GetPos();
            v.x += m_RadiusInt;
            v.y += m_RadiusInt;
            return v;
        }

        public Vector3 GetLocalPos()
        {
            return m_GO.transform.localPosition;
        }

        public void DoShine(bool _b)
        {
            m_SlotBox.DoShine(_b);
        }

        public void SetOnOff(bool _On)
        {
            if (m_IsBlockedInModeCard)
            {
                return;
            }
            m_SlotBox.Open(_On);
            m_IsOn = _On;
        }

        public bool IsClosedAndNotMoving()
        {
            return m_SlotBox.IsClosedAndNotMoving();
        }

        public bool ContainsSomething()
        {
            return m_LPackToEject.Count > 0 || m_LItemToEject.Count > 0;
        }

        #region TRAY_INTERFACE

        public override void DoBounceFx()
        {
            // Both effects prefer the card created on the box when there is one.
            if (m_CreatedGOCard != null)
                m_CreatedGOCard.GetComponentInChildren<AutoBounce>().StartBounce();
            else if (m_GO != null)
                m_GO.GetComponentInChildren<AutoBounce>().StartBounce();
        }

        public override void DoNoNoFx()
        {
            if (m_CreatedGOCard != null)
                m_CreatedGOCard.GetComponentInChildren<AutoBounce>().StartNoNo();
            else if (m_GO != null)
                m_GO.GetComponentInChildren<AutoBounce>().StartNoNo();
        }

        #endregion

        public void AddTenItems()
        {
            // Needs at least ten held items, or the list indexer throws.
            for (int i = 0; i < 10; i++)
                BkBasketFunc.DestroyGameObject(m_LItem[i].m_GO);
            m_LItem.RemoveRange(0, 10);
    
            //Pack to eject
            ItemBase io = BkBasket.Inst.GetCurrentModel().CreateItem(ModelBank.m_CreatedItemDir, Vector3.zero, m_ColumnPowerHigh, ItemBase.ModelType.Positiv);
            // The new pack stays at the box, with physics off and flagged as animating, until
            // EjectPack moves it.
            io.SetPos(GetPos());
            io.ActivatePhysic(false);
            io.m_IsInAnimation = true;
            BkLevel.Inst.m_TrayMgr.GetTray(m_ColumnPowerHigh, 0).itemManager.AddItem(io);
            m_LPackToEject.Add(io);
        }

        /// <summary>
        /// This counter is shared by all transformers and keeps growing. It picks each pack's
        /// landing slot in ActionEjectOnePack.
        /// </summary>
        static int m_Visual_CountPackForEjection = 0;
        public void EjectPack()
        {
            if (m_LPackToEject.Count == 0) return;

            // The parallel action runs a 0.03 s wait followed by an empty delegate, alongside one
            // move per queued pack.
            ActionParallel APTot = new ActionParallel();
            ActionSerie ASwait = new ActionSerie();
            ASwait.AddAction(new ActionWait(0.03f));
            {
                var sound = new ActionDelegate();
                sound.StartActionEvent += delegate()
                {
                };
                ASwait.AddAction(sound);
            }
            APTot.AddAction(ASwait);
            for (int i = 0; i < m_LPackToEject.Count; i++)
            {
                APTot.AddAction(new ActionEjectOnePack(m_LPackToEject[i], m_Visual_CountPackForEjection++, this));
            }
            m_LPackToEject.Clear();

            MActionManager.Add(APTot);
        }

        public void AddPack()
        {
            // Any held items first move into the lower tray at normal scale and are ejected right
            // away.
            if (m_LItem.Count > 0)
            {
                var tray = BkLevel.Inst.m_TrayMgr.GetTray(m_ColumnPowerLow, 0);
                for (int i = 0; i < m_LItem.Count; i++)
                {
                    var item = m_LItem[i];
                    tray.itemManager.AddItem(item);
                    m_LItemToEject.Add(item);
                    item.m_GO.transform.localScale = Vector3.one;
                }
                m_LItem.Clear();
                Eject10Item();
            }

            // These ten new items stay pending in m_LItemToEject until the next Eject10Item call.
            for (int i = 0; i < 10; i++)
            {
                ItemBase io = BkBasket.Inst.GetCurrentModel().CreateItem(ModelBank.m_CreatedItemDir, Vector3.zero, m_ColumnPowerLow, ItemBase.ModelType.Positiv);
                io.SetPos(GetPos());
                io.ActivatePhysic(false);
                io.m_IsInAnimation = true;
                BkLevel.Inst.m_TrayMgr.GetTray(m_ColumnPowerLow, 0).itemManager.AddItem(io);
                m_LItemToEject.Add(io);
            }
        }

        public void Eject10Item()
        {
            if (m_LItemToEject.Count == 0) return;

            ActionParallel APTot = new ActionParallel();
            ActionSerie ASwait = new ActionSerie();
            ASwait.AddAction(new ActionWait(0.03f));
            {
                var sound = new ActionDelegate();
                sound.StartActionEvent += delegate()
                {
                };
                ASwait.AddAction(sound);
            }
            APTot.AddAction(ASwait);
            for (int i = 0; i < m_LItemToEject.Count; i++)
            {
                // Within one batch, the index i gives each item its own slot on a ten-place wheel.
                APTot.AddAction(new ActionEjectOneItem(m_LItemToEject[i], i, this));
            }
            m_LItemToEject.Clear();

            MActionManager.Add(APTot);
        }


    }

    public class ActionEjectOnePack : ActionBase
    {
        ItemBase m_Pack;

        ActionSerie ASOut = new ActionSerie();
        public ActionEjectOnePack(ItemBase _Pack, int _Number, BkTransfo2 _transfo)
        {
            m_Pack = _Pack;

            //End Pos
            BkTray t = BkLevel.Inst.m_TrayMgr.GetTray(_transfo.m_ColumnPowerHigh, 0);
            // The landing point is the midpoint of the tray's GetGlobalInternMax and
            // GetGlobalExternMin, offset by a wheel slot and a random jitter.
            Vector3 MiddlePos = (t.GetGlobalInternMax() + t.GetGlobalExternMin()) * 0.5f;
            Vector2 OffsetPos = Vector2.zero;
            if (_Number > 0)
            { //Max 9
                // Pack 0 lands at the centre. Later packs cycle through nine wheel slots, so pack
                // 11 uses slot (11 - 1) % 9 = 1.
                OffsetPos = BkHandFunc.PosInWheel((_Number - 1) % 9, 9, t.GetInternWidth() / 3.0f);
            }
            // The jitter is up to one fifteenth of the tray's inner width on each axis. The result
            // is then replaced by what FindNearestGlobalInternPos returns for it.
            float m = t.GetInternWidth() / 15.0f;
            Vector3 end = MiddlePos + new Vector3(OffsetPos.x, OffsetPos.y, 0) + new Vector3(UnityEngine.Random.Range(-m, m), UnityEngine.Random.Range(-m, m), 0);
            end = t.FindNearestGlobalInternPos(end);

            m_Pack.gameObject.transform.position = _transfo.GetPos();
            ASOut.AddAction(new ActionWait(0.01f));//Avoid senddelegate > glitch
            {
                var APos = new ActionDelegate();
                APos.StartActionEvent += delegate()
                {
                    // The pack is placed on the box again when this step runs, so the move starts
                    // from the box's position at that moment.
                    m_Pack.gameObject.transform.position = _transfo.GetPos();
                };
                ASOut.AddAction(APos);
            }
            {
                // Moves over 0.25 s with a back ease-out, which overshoots slightly before
                // settling.
                var l = new ActionMoveGameObject(m_Pack.gameObject, Maths.InterpolateFct.Equations.BackEaseOut, end, 0.25f);
                ASOut.AddAction(l);
            }
            {
                var lac = new ActionDelegate();
                lac.StartActionEvent += delegate()
                {
                    // Once the pack lands, it is no longer flagged as animating and is dropped
                    // from the eject list if it is still there.
                    m_Pack.m_IsInAnimation = false;
                    _transfo.m_LPackToEject.Remove(m_Pack);
                };
                ASOut.AddAction(lac);
            }
        }


        public override void StartAction()
        {
            base.StartAction();

            // The inner series starts here, and Update_LL reports its progress as this action's
            // own.
            ASOut.StartAction();
        }

        public override bool Update_LL()
        {
            return ASOut.Update_LL();
        }
    }

    public class ActionEjectOneItem : ActionBase
    {
        ItemBase m_Item;

        ActionSerie ASOut = new ActionSerie();
        public ActionEjectOneItem(ItemBase _item, int i, BkTransfo2 _transfo)
        {
            m_Item = _item;

            //End Pos
            BkTray t = BkLevel.Inst.m_TrayMgr.GetTray(_transfo.m_ColumnPowerLow, 0);
            // Items aim for the centre of the lower tray's inner square, then a wheel slot and
            // jitter are applied as for packs.
            Vector3 MiddlePos = (t.GetGlobalInternMax() + t.GetGlobalInternMin()) * 0.5f;

            ASOut.AddAction(new ActionWait(0.01f));//Avoid senddelegate > glitch
            {
                var APos = new ActionDelegate();
                APos.StartActionEvent += delegate()
                {
                    m_Item.gameObject.transform.position = _transfo.GetPos();
                };
                ASOut.AddAction(APos);
            }
            {
                Vector2 OffsetPos = BkHandFunc.PosInWheel(i, 10, t.GetInternWidth() / 3.0f);

                float m = t.GetInternWidth() / 15.0f;
                Vector3 end = MiddlePos + new Vector3(OffsetPos.x, OffsetPos.y, 0) + new Vector3(UnityEngine.Random.Range(-m, m), UnityEngine.Random.Range(-m, m), 0);
                end = t.FindNearestGlobalInternPos(end);

                var l = new ActionMoveGameObject(m_Item.gameObject, Maths.InterpolateFct.Equations.BackEaseOut, end, 0.25f);
                ASOut.AddAction(l);
            }
            {
                var lac = new ActionDelegate();
                lac.StartActionEvent += delegate()
                {
                    // Once the item lands, it is no longer flagged as animating and is dropped
                    // from the eject list if it is still there.
                    m_Item.m_IsInAnimation = false;
                    _transfo.m_LItemToEject.Remove(m_Item);
                };
                ASOut.AddAction(lac);
            }
        }

        public override void StartAction()
        {
            base.StartAction();

            ASOut.StartAction();
        }

        public override bool Update_LL()
        {
            // Finishes when the inner series of wait, placement, move and release finishes.
            return ASOut.Update_LL();
        }
    }
}
