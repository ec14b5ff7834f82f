/*
 * Runs the row of transformers that sit above the column trays, one per column, and moves carried
 * items between neighbouring columns through them. Update ticks the shared and per-transformer
 * actions on every call. After a short start delay it also opens or closes transformers, based on
 * column counts, guide mode and whether the last operation was an addition. PrepareTransfoFx picks
 * the two transformers around a column, DoTransfoFx tracks the hand against them with a small
 * state machine, and ReleaseHand performs the exchange for the one entered and then resets that
 * state. DoTransfoFx, ReleaseHand and the edge getters all read the pair chosen by
 * PrepareTransfoFx, so it must be called first.
 */
namespace TalreLin.BigNumbers.Core.Basket
{
    using App;
    using Core.Models;
    using Maths;
    using Sound;
    using UnityEngine;

    public class BkTransfo2Mgr
    {
        /// <summary>
        /// Frames to skip before the open and close logic in Update runs. Starting from 2, Update
        /// decrements to 1 and then 0 and returns each time, so the third call after creation is
        /// the first that decides.
        /// </summary>
        private int m_WaitTrame = 2;
        private BkTrayMgr m_TsTrayMgr;
        private GameObject m_TransfoModel;
        /// <summary>
        /// CreateTransfo fills this in column order, so a transformer's index is its column, and
        /// GetTransfoSup and GetTransfoInf index it that way.
        /// </summary>
        private System.Collections.Generic.List<BkTransfo2> m_LTransformer;

        public enum State
        {
            FarFromTransfo,
            EnteredTransfoSup,
            EnteredTransfoInf,
        }

        ;
        /// <summary>
        /// Outer radius, used for hand entry and exit, the hit tests and the edge positions; the
        /// inner radius below is read only by FindTransfoInternal.
        /// </summary>
        float m_TransfoRadiusExt = 1.5f;
        float m_TransfoRadiusInt = 1.0f;

        /// <summary>
        /// Sup is the transformer whose low column is the prepared column, and Inf is the one whose
        /// high column is; either stays null when no transformer matches.
        /// </summary>
        BkTransfo2 m_TransfoSup = null;
        BkTransfo2 m_TransfoInf = null;

        State m_State = State.FarFromTransfo;
        /// <summary>
        /// Kept from the previous DoTransfoFx call so that IsInTransfo still reports true for the
        /// call right after the hand leaves.
        /// </summary>
        State m_PreviousState = State.FarFromTransfo;

        TalreLin.BigNumbers.Actions.ActionManager mActionManager;

        public BkTransfo2Mgr(BkTrayMgr _TM)
        {
            m_TsTrayMgr = _TM;
            m_LTransformer = new System.Collections.Generic.List<BkTransfo2>();
            m_TransfoModel = GameObject.Find("Tool/Basket/Transfo2");
            mActionManager = new TalreLin.BigNumbers.Actions.ActionManager();
        }


        /// <summary>
        /// Appends one transformer for each column from 0 to _Nb-1, placed at the line-0 tray's
        /// transfo position and sized at half that column chest's scale, and restarts the start
        /// delay.
        /// </summary>
        public void CreateTransfo(int _Nb, Vector3 _PMin, Vector3 _PMax, bool _FreePosition)
        {
            m_WaitTrame = 2;
            for (int i = 0; i < _Nb; i++)
            {
                Vector3 _pos = m_TsTrayMgr.GetTray(i, 0).GetTransfoPosition();
                BkTrayChest chest = m_TsTrayMgr.GetChest(i);
                BkTransfo2 tr = new BkTransfo2();
                tr.Create(m_TransfoModel, _pos, 0.5f * chest.m_ScaleChest, i);
                m_LTransformer.Add(tr);
            }
        }

        /// <summary>
        /// Scans every transformer; if several match one role, the last one in the list wins.
        /// </summary>
        public void PrepareTransfoFx(int _Column)
        {
            m_TransfoSup = m_TransfoInf = null;
            for (int j = 0; j < m_LTransformer.Count; j++)
            {
                if (m_LTransformer[j].m_ColumnPowerLow == _Column)
                    m_TransfoSup = m_LTransformer[j];

                if (m_LTransformer[j].m_ColumnPowerHigh == _Column)
                    m_TransfoInf = m_LTransformer[j];
            }
        }

        /// <summary>
        /// Sums columns 0 to ColNum weighted 1, 10, 100 and so on, adds the hand's item count as is
        /// when the loop reaches the column the hand is over, and asks for opening only when the
        /// sum is negative. For example, 3 items in column 0 and 2 in column 1 give 3 + 20 = 23, so
        /// the transformer stays closed.
        /// </summary>
        bool MustOpenTransfoInSubstraction(BkTrayMgr _TrayMgr, BkHand _Hand, int ColNum)
        {
            int Weight = 1;
            int nb = 0;
            for (int i = 0; i <= ColNum; i++)
            {
                nb += _TrayMgr.CountNbInColumn(i) * Weight;
                if (_Hand.m_CurrentColumn == i)
                    nb += _Hand.m_LItem.Count;

                Weight *= 10;
            }

            return nb < 0;
        }

        public void Update(BkTrayMgr _TrayMgr, BkHand _Hand)
        {
            // Actions and per-transformer updates run before the delay check, so animations keep
            // playing during the delay.
            mActionManager.Update();

            for (int i = 0; i < m_LTransformer.Count; i++)
                m_LTransformer[i].Update();

            // transformer does not close immediately
            m_WaitTrame--;
            // Only CreateTransfo sets the counter back; after the delay it just keeps falling.
            if (m_WaitTrame >= 0)
                return;

            // same open in ADDITION or SUBSTRACTION
            // Opening logic ==> open any time possible
            for (int i2 = 0; i2 < m_LTransformer.Count; i2++)
            {
                // Opens an empty, closed and still transformer as soon as its low column holds ten
                // or more items.
                int _ColumnPower2 = m_LTransformer[i2].m_ColumnPowerLow;
                // Open with at least ten items
                if (_TrayMgr.CountNbInColumn(_ColumnPower2) >= 10 &&
                    !m_LTransformer[i2].ContainsSomething() &&
                    m_LTransformer[i2].IsClosedAndNotMoving())
                {
                    m_LTransformer[i2].SetOnOff(true);
                }
                // Same but we need to go to the card when guiding
                else if (BkBasket.Inst.GetGuideMode() != BkBasket.GuideMode.NotGuided &&
                    !m_LTransformer[i2].ContainsSomething() &&
                    m_LTransformer[i2].IsClosedAndNotMoving())
                {
                    // Reached only in guided modes, where the transformer opens whatever its
                    // column count.
                    m_LTransformer[i2].SetOnOff(true);
                }
            }


            // In unguided subtraction this loop runs after the opening pass and sets every
            // transformer to the result of MustOpenTransfoInSubstraction, so it can close one that
            // was just opened above. The transformer's index serves as the column.
            if (!BkBasket.Inst.m_LastOperationWasAddition && BkBasket.Inst.GetGuideMode() == BkBasket.GuideMode.NotGuided)
            {
                for (int i2 = 0; i2 < m_LTransformer.Count; i2++)
                {
                    bool MustOpen = MustOpenTransfoInSubstraction(_TrayMgr, _Hand, i2);
                    m_LTransformer[i2].SetOnOff(MustOpen);
                }
            }

            // Closing logic
            if (BkBasket.Inst.m_LastOperationWasAddition && BkBasket.Inst.GetGuideMode() == BkBasket.GuideMode.NotGuided)
                for (int i4 = 0; i4 < m_LTransformer.Count; i4++)
                {
                    // In unguided addition only, an empty transformer closes when its low column
                    // holds fewer than ten items, counting the hand's items if the hand is over
                    // that column. For example, 8 in the tray plus 3 in hand make 11, so it stays
                    // open.
                    if (m_LTransformer[i4].m_LItem.Count == 0)
                    {
                        int _ColumnPower3 = m_LTransformer[i4].m_ColumnPowerLow;
                        int NbInTray = _TrayMgr.CountNbInColumn(_ColumnPower3);
                        if (_Hand.m_CurrentColumn == _ColumnPower3)
                            NbInTray += _Hand.m_LItem.Count;

                        if (NbInTray < 10)
                        {
                            m_LTransformer[i4].SetOnOff(false);
                        }
                    }
                }
        }


        public void DoTransfoFx(BkHand _Hand)
        {
            // The previous state is saved before any change, so IsInTransfo sees both this call's
            // state and the last one.
            m_PreviousState = m_State;
            Vector2 HandPos = _Hand.m_HandPos;

            // A missing transformer is placed far away so its distance never falls inside the
            // radius.
            Vector2 _Sup = new Vector2(1000, 1000);
            if (m_TransfoSup != null)
                _Sup = m_TransfoSup.GetPos();

            Vector2 _Inf = new Vector2(1000, 1000);
            if (m_TransfoInf != null)
                _Inf = m_TransfoInf.GetPos();

            float _DistSup = Vector2.Distance(HandPos, _Sup);
            float _DistInf = Vector2.Distance(HandPos, _Inf);

            if (m_State == State.FarFromTransfo)
            {
                // Entering Sup requires it to be on, the last operation to be an addition, items
                // in hand, and the hand strictly inside the outer radius.
                if (m_TransfoSup != null && m_TransfoSup.m_IsOn &&
                    BkBasket.Inst.m_LastOperationWasAddition && _Hand.m_LItem.Count > 0 &&
                    _DistSup < m_TransfoRadiusExt)
                {
                    m_State = State.EnteredTransfoSup;
                }

                // Checked after Sup, so when both qualify the hand enters Inf.
                if (m_TransfoInf != null && m_TransfoInf.m_IsOn &&
                    _Hand.m_LItem.Count > 0 &&
                    _DistInf < m_TransfoRadiusExt)
                {
                    m_State = State.EnteredTransfoInf;
                }
            }

            if (m_State == State.EnteredTransfoSup)
            {
                // Leaving needs a distance strictly above the radius, while entering needs one
                // strictly below, so a hand exactly on the circle keeps its state. Inside, carried
                // items are drawn at half size; on leaving they return to full size.
                if (_DistSup > m_TransfoRadiusExt)
                {
                    m_State = State.FarFromTransfo;
                    _Hand.SetLItemScale(1.0f);
                }
                else
                {
                    float _Scale = 0.5f;
                    _Hand.SetLItemScale(_Scale);
                }
            }

            if (m_State == State.EnteredTransfoInf)
            {
                if (_DistInf > m_TransfoRadiusExt)
                {
                    m_State = State.FarFromTransfo;
                    _Hand.SetLItemScale(1.0f);
                    return;
                }

                // Unlike Sup, Inf shrinks the hand's items only while the hand holds some.
                if (_Hand.m_LItem.Count > 0)
                {
                    float _Scale = 0.5f;
                    _Hand.SetLItemScale(_Scale);
                }
            }
        }

        /// <summary>
        /// Returns false and does nothing when the hand is in neither transformer; otherwise it
        /// performs the exchange, resets both states and returns true.
        /// </summary>
        public bool ReleaseHand(BkHand _Hand)
        {
            if (m_State == State.FarFromTransfo)
                return false;

            if (m_State == State.EnteredTransfoSup)
            {
                // The hand's items move into Sup's list and the hand is emptied.
                m_TransfoSup.m_LItem.AddRange(_Hand.m_LItem);
                _Hand.m_LItem.Clear();

                // Speaks the amount just gathered, capped at ten items: 7 items in column c give 7
                // times BkMathFunc.GetValueOfColumn(c).
                var (speakableCount, speakableColumn) = (
                    Mathf.Min(10, m_TransfoSup.m_LItem.Count),
                    m_TransfoSup.m_ColumnPowerLow
                );
                var speakableNumber = speakableCount * BkMathFunc.GetValueOfColumn(speakableColumn);
                ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumber(speakableNumber);

                // Below ten items, a queued action only rearranges them inside the transformer.
                if (m_TransfoSup.m_LItem.Count < 10)
                {
                    ActionReorderTransfo _AReorder = new ActionReorderTransfo(m_TransfoSup);
                    m_TransfoSup.MActionManager.Add(_AReorder);
                }

                // From ten items up, AddTenItems runs on the transformer. Each item in its list is
                // then reset to unit scale, placed in the line-0 tray of the low column, and
                // animated over 0.25 s to the tray's inner centre plus a dice offset. The
                // transformer closes afterwards.
                if (m_TransfoSup.m_LItem.Count >= 10)
                {
                    m_TransfoSup.AddTenItems();
                    for (int i = 0; i < m_TransfoSup.m_LItem.Count; i++)
                    {
                        BkTray _Tray = BkLevel.Inst.m_TrayMgr.GetTray(m_TransfoSup.m_ColumnPowerLow, 0);

                        Vector3 _PMinMax = (_Tray.GetGlobalInternMax() + _Tray.GetGlobalInternMin()) * 0.5f;
                        // Offsets follow the ten-item dice layout, with a radius of a third of the
                        // tray's inner width.
                        Vector2 _LocalPos = BkHandFunc.PosInDice(i, 10, _Tray.GetInternWidth() / 3.0f);
                        _PMinMax += new Vector3(_LocalPos.x, _LocalPos.y, 0.0f);

                        m_TransfoSup.m_LItem[i].m_GO.transform.localScale = Vector3.one;
                        _Hand.PlaceItemInTray(m_TransfoSup.m_LItem[i], _Tray);

                        TalreLin.BigNumbers.Actions.ActionMoveGameObject _AnimMove = new TalreLin.BigNumbers.Actions.ActionMoveGameObject(m_TransfoSup.m_LItem[i].gameObject, InterpolateFct.Equations.BackEaseOut, _PMinMax, 0.25f);
                        m_TransfoSup.MActionManager.Add(_AnimMove);
                    }

                    m_TransfoSup.SetOnOff(false);

                    _Hand.m_LItem.Clear();
                }
            }

            if (m_State == State.EnteredTransfoInf)
            {
                // One carried item is destroyed and AddPack is called on Inf. The rest go into the
                // line-0 tray of Inf's high column with the same layout and animation, so 4
                // carried items become 3 placed items.
                if (_Hand.m_LItem.Count > 0)
                {
                    TalreLin.BigNumbers.Core.Basket.BkBasketFunc.DestroyGameObject(_Hand.m_LItem[0].m_GO);
                    _Hand.m_LItem.RemoveAt(0);

                    m_TransfoInf.AddPack();
                    for (int i = 0; i < _Hand.m_LItem.Count; i++)
                    {
                        BkTray _Tray = BkLevel.Inst.m_TrayMgr.GetTray(m_TransfoInf.m_ColumnPowerHigh, 0);

                        Vector3 _PMinMax = (_Tray.GetGlobalInternMax() + _Tray.GetGlobalInternMin()) * 0.5f;
                        Vector2 _LocalPos = BkHandFunc.PosInDice(i, 10, _Tray.GetInternWidth() / 3.0f);
                        _PMinMax += new Vector3(_LocalPos.x, _LocalPos.y, 0.0f);

                        _Hand.PlaceItemInTray(_Hand.m_LItem[i], _Tray);
                        _Hand.SetLItemScale(1.0f);

                        TalreLin.BigNumbers.Actions.ActionMoveGameObject _AnimMove = new TalreLin.BigNumbers.Actions.ActionMoveGameObject(_Hand.m_LItem[i].gameObject, InterpolateFct.Equations.BackEaseOut, _PMinMax, 0.25f);
                        m_TransfoInf.MActionManager.Add(_AnimMove);
                    }

                    _Hand.m_LItem.Clear();
                }
            }

            // Both states are cleared, so IsInTransfo is false right after a release.
            m_State = State.FarFromTransfo;
            m_PreviousState = State.FarFromTransfo;
            return true;
        }

        /// <summary>
        /// Card mode closes and blocks every transformer; other modes only lift the block and leave
        /// reopening to Update.
        /// </summary>
        public void SetVisuMode(BkBasket.VisuMode _Mode)
        {
            if (_Mode == BkBasket.VisuMode.ShowCard)
            {
                SoundMgr.PlaySoundOnCam("Sound/TransfoClose", 0.1f, false);
                for (int i = 0; i < m_LTransformer.Count; i++)
                {
                    m_LTransformer[i].SetOnOff(false);
                    m_LTransformer[i].m_IsBlockedInModeCard = true;
                }
            }
            else
            {
                SoundMgr.PlaySoundOnCam("Sound/TransfoOpen", 0.1f, false);
                for (int i = 0; i < m_LTransformer.Count; i++)
                    m_LTransformer[i].m_IsBlockedInModeCard = false;
            }
        }

        /// <summary>
        /// True when any transformer centre lies strictly within the outer radius of Pos.
        /// </summary>
        public bool IsInOneTransfo(Vector2 Pos)
        {
            for (int i = 0; i < m_LTransformer.Count; i++)
            {
                if (Vector2.Distance(m_LTransformer[i].GetPos(), Pos) < m_TransfoRadiusExt)
                {
                    return true;
                }
            }

            return false;
        }

        // Find transfo with center pos if we are inside radius
        // null otherwise
        public BkTransfo2 FindTransfo(Vector2 Pos)
        {
            for (int i = 0; i < m_LTransformer.Count; i++)
            {
                if (Vector2.Distance(m_LTransformer[i].GetPos(), Pos) < m_TransfoRadiusExt)
                {
                    return m_LTransformer[i];
                }
            }

            return null;
        }

        // Find transfo with center pos if we are inside radius
        // null otherwise
        public BkTransfo2 FindTransfoInternal(Vector2 Pos)
        {
            // Same search with the inner radius, so Pos must be nearer the centre than for
            // FindTransfo; list order decides among overlaps.
            for (int i = 0; i < m_LTransformer.Count; i++)
            {
                if (Vector2.Distance(m_LTransformer[i].GetPos(), Pos) < m_TransfoRadiusInt)
                {
                    return m_LTransformer[i];
                }
            }

            return null;
        }

        /// <summary>
        /// True while the hand is in a transformer in this DoTransfoFx call or the previous one.
        /// </summary>
        public bool IsInTransfo()
        {
            return m_State != State.FarFromTransfo || m_PreviousState != State.FarFromTransfo;
        }

        public BkTransfo2 GetTransfoSup(int Collumn)
        {
            // The index is the column; columns outside 0 to Count-1 give null.
            if (Collumn < 0 || Collumn >= m_LTransformer.Count)
                return null;

            return m_LTransformer[Collumn];
        }

        public BkTransfo2 GetTransfoInf(int Collumn)
        {
            // Inf for a column is the transformer one index lower, so column 3 gives index 2;
            // column 0 and columns beyond Count give null.
            if (Collumn <= 0 || Collumn > m_LTransformer.Count)
                return null;

            return m_LTransformer[Collumn - 1];
        }

        /// <summary>
        /// These four getters return a prepared transformer's centre shifted left or right by the
        /// outer radius. Each needs PrepareTransfoFx to have set the matching transformer, since a
        /// null one throws NullReferenceException.
        /// </summary>
        public Vector3 GetLeftTransfoSup()
        {
            Vector3 _Pos = m_TransfoSup.GetPos();
            _Pos.x -= m_TransfoRadiusExt;
            return _Pos;
        }

        public Vector3 GetRightTransfoSup()
        {
            Vector3 _Pos = m_TransfoSup.GetPos();
            _Pos.x += m_TransfoRadiusExt;
            return _Pos;
        }

        public Vector3 GetLeftTransfoInf()
        {
            Vector3 _Pos = m_TransfoInf.GetPos();
            _Pos.x -= m_TransfoRadiusExt;
            return _Pos;
        }

        public Vector3 GetRightTransfoInf()
        {
            Vector3 _Pos = m_TransfoInf.GetPos();
            _Pos.x += m_TransfoRadiusExt;
            return _Pos;
        }
    }
}
