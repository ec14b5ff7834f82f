/*
 * A chest variant of a tray with its own scale, goal value and state. Its quad is scaled by
 * m_ScaleChest instead of the box, its items sit at a different depth, and card mode only hides
 * its items. OpenChest moves the state and animates the BkSlotBox, ComputeIsFull compares the
 * chest against its goal and its column, and BkTransfo2Mgr sizes transformers at half of
 * m_ScaleChest.
 */
namespace TalreLin.BigNumbers.Core.Basket
{
    using UnityEngine;

    public class BkTrayChest : BkTray
    {
        public enum State
        {
            NotReady,
            Opened,
            Full,
            LetterWritten,
        }

        ;
        /// <summary>
        /// OpenChest(true) sets Opened; closing gives Full or NotReady unless the chest is already
        /// Full. LetterWritten is set only by SetLetterWritten.
        /// </summary>
        public State m_State = State.NotReady;

        public enum Movement
        {
            Opening,
            Closing,
            Stable,
        }

        ;

        public Movement m_Movement = Movement.Stable;
        private int m_GoalValue;  // if we reach this value -> chest is full
        public float m_ScaleChest;

        public BkTrayChest(Vector3 posExternalMin, Vector3 posExternalMax, float _Scale, int _ColumnPower, int _Line) :
            base(posExternalMin, posExternalMax, _ColumnPower, _Line)
        {
            m_ScaleChest = _Scale;
        }

        public void SetGoalValue(int _V)
        {
            m_GoalValue = _V;
        }

        public int GetGoalValue()
        {
            return m_GoalValue;
        }

        /// <summary>
        /// The scale comes from m_ScaleChest alone, not the box size, and trayScale is left as is.
        /// </summary>
        public override GameObject CreateTrayQuad(GameObject _TrayChestModel, Vector3 _PMin, Vector3 _PMax)
        {
            GameObject quad = null;
            if (_TrayChestModel)
            {
                quad = GameObject.Instantiate(_TrayChestModel) as GameObject;
                quad.transform.parent = Models.ModelBank.m_CreatedLevelDir.transform;

                Vector3 pos = (_PMax + _PMin) * 0.5f;
                pos.z = _PMax.z;
                quad.transform.localPosition = pos;

                Vector3 scale = new Vector3(m_ScaleChest, m_ScaleChest, 1);
                quad.transform.localScale = scale;
            }
            return quad;
        }

        /// <summary>
        /// Uses a base depth of -1 rather than the tray's -2, so at equal height chest items sit
        /// one unit further along z.
        /// </summary>
        public override void SetZFromPos(ref Vector3 Pos)
        {
            Pos.z = -1.0f + Pos.y * 0.01f;
        }

        public void DoShine(bool _b)
        {
            if (gameObject)
            {
                BkSlotBox MoveSlot = gameObject.GetComponentInChildren<BkSlotBox>();
                MoveSlot.DoShine(_b);
            }
        }

        /// <summary>
        /// Opening always sets Opened, even from Full or LetterWritten; closing keeps Full once
        /// reached and otherwise rechecks fullness. The slot box animates either way, so gameObject
        /// must exist.
        /// </summary>
        public void OpenChest(bool _BOpenClose)
        {
            if (_BOpenClose)
            {
                m_State = State.Opened;
            }
            else if (m_State != State.Full)
            {
                if (ComputeIsFull())
                    m_State = State.Full;
                else m_State = State.NotReady;
            }

            BkSlotBox MoveSlot = gameObject.GetComponentInChildren<BkSlotBox>();
            MoveSlot.Open(_BOpenClose);
        }

        public void HideChest()
        {
            if (gameObject)
            {
                gameObject.SetActive(false);
            }
        }

        public bool IsLetterWritten()
        {
            return m_State == State.LetterWritten;
        }

        public void SetLetterWritten()
        {
            m_State = State.LetterWritten;
        }

        /// <summary>
        /// The chest is full only when three things hold: its item count equals the goal, that
        /// count equals CountNbInColumn for its column plus the hand's items if the hand is over
        /// this column, and the column holds no negative items. With a goal of 12 and 12 items in
        /// the chest, a hand carrying 2 over the column makes 14 and blocks it.
        /// </summary>
        public bool ComputeIsFull()
        {
            if (m_GoalValue != itemManager.CountNbItem())
                return false;

            int _NbInTray = BkLevel.Inst.m_TrayMgr.CountNbInColumn(columnPower);
            if (BkLevel.Inst.m_Hand.m_CurrentColumn == columnPower)
                _NbInTray += BkLevel.Inst.m_Hand.CountItemInHand();

            if (itemManager.CountNbItem() != _NbInTray)
                return false;

            if (BkLevel.Inst.m_TrayMgr.CountNbNegativInColumn(columnPower) != 0)
                return false;

            return true;
        }

        public bool CanPutItemInside()
        {
            return m_State == State.Opened;
        }

        /// <summary>
        /// Unlike the base tray, card mode creates no card and leaves the grill visible.
        /// </summary>
        public override void SetVisuMode(BkBasket.VisuMode _ST)
        {
            visualizationMode = _ST;

            if (visualizationMode == BkBasket.VisuMode.ShowElt)
            {
                itemManager.ShowLItem(true);
                BkLevel.Inst.m_Hand.ShowLItem(true);
                if (cardGameObject != null)
                    Object.Destroy(cardGameObject);
                cardGameObject = null;
            }
            else
            {
                itemManager.ShowLItem(false);
            }
        }

        /// <summary>
        /// Bounces the chest quad rather than a card, so the quad needs an AutoBounce in its
        /// children.
        /// </summary>
        public override void DoBounceFx()
        {
            if (gameObject)
            {
                AutoBounce Bounce = gameObject.GetComponentInChildren<AutoBounce>();
                Bounce.StartBounce();
            }
        }
    }
}
