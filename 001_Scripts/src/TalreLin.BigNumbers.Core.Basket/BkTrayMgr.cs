/*
 * Lays out and runs the basket's grid of trays: the constructor divides the rectangle between
 * _PosMin and _PosMax into columns, with column 0 at the right, and lines, the last line of each
 * column being a BkTrayChest. Each frame Update first runs ControlChestLock, which decides per
 * column whether its chest should open, then updates every tray. Two parallel per-column lists,
 * m_LChestMustBeOpen and m_LTimeOfOpening, hold that decision and the time it was first taken;
 * FindLCompatibleTray and UpdateLCompatibleTray read them to decide whether the chest is a drop
 * target. The other methods count items per column and find trays by position.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Localization.NbrUtil;

namespace TalreLin.BigNumbers.Core.Basket {

    public class BkTrayMgr {

        /// <summary>
        /// Grid size; trays are stored line by line, so tray (column, line) is at index line *
        /// m_NbColumn + column.
        /// </summary>
        public int m_NbColumn, m_NbLine;

        //Col max, Line max. Exclude the area for hand and the counters display.
        Vector3 m_PosMin, m_PosMax;

        List<BkTray> m_LTray;

        //Accumulate state of visibility
        List<bool> m_LChestMustBeOpen;

        //Time of when the chest open
        List<float> m_LTimeOfOpening;

        /// <summary>
        /// Seconds a column must stay accepted before its chest opens; changed through
        /// SetDelayOpening.
        /// </summary>
        float m_DelayOpening = 0.5f;

        //Mode
        BkBasket.VisuMode m_VisuMode;

        //Items Model
        GameObject m_TrayModel;

        //Items Model
        GameObject m_TrayChestModel;

        //Separation Model
        GameObject m_SeparationModel;
        /// <summary>
        /// Lets guided ShowElt mode open every chest once, on the first ControlChestLock call.
        /// </summary>
        bool m_FirstFrame = true;

        public BkTrayMgr(int _NbColumn, int _NbLine, Vector3 _PosMin, Vector3 _PosMax) {

            m_TrayModel = GameObject.Find("Tool/Basket/Tray");
            m_TrayChestModel = GameObject.Find("Tool/Basket/TrayChest");
            m_SeparationModel = GameObject.Find("Tool/Basket/Separation");

            m_NbColumn = _NbColumn;
            m_NbLine = _NbLine;
            m_PosMin = _PosMin;
            m_PosMax = _PosMax;
            m_LTray = new List<BkTray>(_NbColumn * _NbLine);


            // Layout example: PosMin (0,0), PosMax (6,3), 3 columns and 3 lines give columns 2
            // wide, HeighTopTray 1 and HeighTray 3*2/3/2 = 1. At least two lines are needed, since
            // HeighTray divides by _NbLine - 1.
            Vector3 lDeltaColLine = m_PosMax - m_PosMin;
            lDeltaColLine.x = lDeltaColLine.x / _NbColumn;
            float HeighTopTray = lDeltaColLine.y / 3; //3 is for double the bottom tray + 1 line of tray
            float HeighTray = lDeltaColLine.y * 2 / 3 / (_NbLine - 1); //2 lines of tray + 1/2 of bottom tray
            lDeltaColLine.y /= 2; //2 is for for double the bottom tray
            // The chest area is a square no wider than a column and no taller than HeighTopTray;
            // ScaleChest is its size relative to HeighTopTray, 1 in the example and lower when
            // columns are narrow.
            float WidthSquare = Mathf.Min(HeighTopTray, lDeltaColLine.x);
            float ScaleChest = WidthSquare / HeighTopTray;


            for (int i = 0; i < _NbLine; i++) {
                for (int j = 0; j < _NbColumn; j++) {

                    //Compute position of the case
                    Vector3 lPosMin = m_PosMin;
                    // Column j spans from (NbColumn-1-j) to (NbColumn-j) column widths past
                    // PosMin.x, so in the example column 0 covers x 4 to 6.
                    lPosMin.x += (_NbColumn - 1 - j) * lDeltaColLine.x;//from right to left
                    Vector3 lPosMax = m_PosMin;
                    lPosMax.x += (_NbColumn - j) * lDeltaColLine.x;
                    lPosMax.y += (_NbLine - i) * lDeltaColLine.y;

                    // The last line (the chest) starts at PosMin.y, is WidthSquare high and is
                    // centred in its column: in the example x 4.5 to 5.5, y 0 to 1. The y set on
                    // lPosMax above is overwritten in both branches.
                    if (i == _NbLine - 1) {//top tray
                        lPosMin.y = m_PosMin.y;
                        lPosMax.y = m_PosMin.y + WidthSquare;
                        float Middle = (lPosMin.x + lPosMax.x) / 2f;
                        lPosMin.x = Middle - WidthSquare / 2;
                        lPosMax.x = Middle + WidthSquare / 2;
                    }
                    else {
                        lPosMin.y = m_PosMin.y + HeighTopTray + (_NbLine - 2 - i) * HeighTray;
                        lPosMax.y = m_PosMin.y + HeighTopTray + (_NbLine - 1 - i) * HeighTray;
                    }
                    lPosMin.z = m_PosMin.z;
                    lPosMax.z = m_PosMax.z;

                    //Create Case
                    if (i == _NbLine - 1) {//Chest
                        m_LTray.Add(new BkTrayChest(lPosMin, lPosMax, ScaleChest, j, i));
                    }
                    else {
                        m_LTray.Add(new BkTray(lPosMin, lPosMax, j, i));
                    }
                }
            }

            //Create Item
            CreeItemGraph();


            // Both per-column lists start with chests closed and the current time as their opening
            // time.
            m_LChestMustBeOpen = new List<bool>();
            m_LTimeOfOpening = new List<float>();
            for (int i = 0; i < _NbColumn; i++) {
                m_LChestMustBeOpen.Add(false);

                m_LTimeOfOpening.Add(Time.time);
            }
        }

        public void Update() {
            // Chest state is settled before the trays' own Update calls in the same frame.
            ControlChestLock();

            for (int i = 0; i < m_LTray.Count; i++) {
                m_LTray[i].Update();
            }
        }

        public void CreeItemGraph() {

            for (int i = 0; i < m_LTray.Count; i++) {
                if (m_LTray[i] is BkTrayChest) {
                    m_LTray[i].SetItemModel(m_TrayChestModel);
                }
                else {
                    m_LTray[i].SetItemModel(m_TrayModel);
                }
            }
        }

        /// <summary>
        /// Applies a display mode to every tray, opens all chests in ShowElt and closes them
        /// otherwise, then instantiates separation graphics: in ShowElt one separation between each
        /// pair of neighbouring columns, otherwise a single separation rotated 90 degrees on z
        /// across the grid.
        /// </summary>
        public void SetVisuMode(BkBasket.VisuMode _Mode) {
            m_VisuMode = _Mode;

            //UpdateItem
            for (int i = 0; i < m_LTray.Count; i++) {
                m_LTray[i].SetVisuMode(_Mode);
            }

            for (int i = 0; i < m_NbColumn; i++) {
                OpenChest(i, m_VisuMode == BkBasket.VisuMode.ShowElt);
            }


            if (_Mode == BkBasket.VisuMode.ShowElt) {
                //Separation
                for (int i = 0; i < m_NbColumn - 1; i++) {
                    BkTray lTrayBelow = GetTray(i + 1, 0);
                    float Scale = GetHeight() * 0.52f;
                    Vector3 Pos = lTrayBelow.GetLocalExternMax();
                    // y follows Scale (grid height * 0.52 / 12) rather than the tray, and z -0.05
                    // is the fixed depth used for both kinds of separation.
                    Pos.y = Scale / 12;
                    Pos.z = -0.05f;
                    CreateSeparation(Pos, Vector3.zero, Scale);
                }
            }
            else {
                BkTray lLastTrayTop = GetTray(0, m_NbLine - 2);
                Vector3 Pos = lLastTrayTop.GetLocalExternMin();
                Vector3 PosIntern = lLastTrayTop.GetLocalInternMin();
                // After an addition the separation sits 30 percent of the way from the tray's
                // external minimum y toward its internal minimum y; otherwise it sits exactly on
                // the external minimum.
                if (BkBasket.Inst.m_LastOperationWasAddition) {
                    Pos.y = Pos.y * 0.7f + PosIntern.y * 0.3f;
                }
                else {
                    Pos.y = Pos.y * 1f + PosIntern.y * 0.0f;
                }
                Pos.x = 1.1f;
                Pos.z = -0.05f;
                float Scale = GetWidth() * 0.82f;

                CreateSeparation(Pos, new Vector3(0, 0, 90), Scale);
            }
        }

        //virtual for 3d code injection (GetComponent in 2d but simple mesh in 3d)
        public virtual GameObject CreateSeparation(Vector3 _Pos, Vector3 _Rot, float _Scale) {
            // Returns null without creating anything when the separation model was not found at
            // construction.
            GameObject lSeparation = null;
            if (m_SeparationModel) {
                lSeparation = GameObject.Instantiate(m_SeparationModel) as GameObject;
                lSeparation.transform.parent = ModelBank.m_CreatedLevelDir.transform;
                lSeparation.transform.localPosition = _Pos;
                lSeparation.transform.eulerAngles = _Rot;
                lSeparation.transform.localScale = new Vector3(_Scale, _Scale, _Scale);
            }
            return lSeparation;
        }

        public void SetDelayOpening(float V) {
            m_DelayOpening = V;
        }

        void ControlChestLock() {
            // In guided ShowElt mode the chests are forced open once, and the acceptance rules
            // below are skipped every frame.
            if (m_VisuMode == BkBasket.VisuMode.ShowElt && BkBasket.Inst.GetGuideMode() != BkBasket.GuideMode.NotGuided) {
                if (m_FirstFrame) {
                    for (int i = 0; i < m_NbColumn; i++) {
                        GetChest(i).OpenChest(true);
                        m_LChestMustBeOpen[i] = true;
                    }
                    m_FirstFrame = false;
                }
                return;
            }

            //Chest must be open?
            for (int i = 0; i < m_NbColumn; i++) {
                float iValue = CountValueInColumn(i);
                int iNb = CountNbInColumn(i);
                int iNbNeg = CountNbNegativInColumn(i);

                // Value and signed count include what the hand holds when the hand is over this
                // column.
                if (BkLevel.Inst.m_Hand.m_CurrentColumn == i) {
                    iValue += BkLevel.Inst.m_Hand.CountValueInHand();
                    iNb += BkLevel.Inst.m_Hand.CountItemInHand();
                }

                bool lAccept_i = false;
                // Column i accepts only a non-negative total below 10^(i+1) - 0.5 with no negative
                // items: column 0 takes 9.4 but not 9.6, and column 1 goes up to 99.
                if (iValue >= 0 && iValue < (ColumnBase10(i + 1) - 0.5f) && iNbNeg == 0) {
                    lAccept_i = true;
                }

                //Test Transfo (chest sup and chest inf)
                BkTransfo2 lTransfoSup = BkLevel.Inst.m_TransfoMgr.GetTransfoSup(i);
                if (lTransfoSup != null && lTransfoSup.m_IsOn) {
                    lAccept_i = false;
                }

                BkTransfo2 lTransfoInf = BkLevel.Inst.m_TransfoMgr.GetTransfoInf(i);
                if (lTransfoInf != null && lTransfoInf.m_IsOn) {
                    lAccept_i = false;
                }


                // The opening time is stamped only when the flag goes from false to true, so the
                // delay counts from the first accepting frame. A chest that is no longer NotReady
                // keeps its current flag.
                if (lAccept_i) {
                    if (GetChest(i).m_State == BkTrayChest.State.NotReady) {
                        if (!m_LChestMustBeOpen[i]) {
                            m_LTimeOfOpening[i] = Time.time;
                        }

                        m_LChestMustBeOpen[i] = true;
                    }
                }
                else {
                    // A rejected column clears its own flag and every higher column's flag, and
                    // the scan stops, so after this pass no column at or above the first rejected
                    // one is flagged.
                    for (int j = i; j < m_NbColumn; j++) {
                        m_LChestMustBeOpen[j] = false;
                    }
                    break;
                }
            }

            //Open or Close
            for (int i = 0; i < m_NbColumn; i++) {
                BkTrayChest lChest = GetChest(i);

                // Opens once the flag has held for m_DelayOpening seconds: flagged at 10.0 with a
                // 0.5 delay, the chest opens on the first frame after 10.5.
                if (m_LChestMustBeOpen[i] &&
                    lChest.m_State == BkTrayChest.State.NotReady &&
                    Time.time > m_LTimeOfOpening[i] + m_DelayOpening) {

                    int iNb = CountNbInColumn(i);

                    if (BkLevel.Inst.m_Hand.m_CurrentColumn == i) {
                        iNb += BkLevel.Inst.m_Hand.CountItemInHand();
                    }

                    if (m_VisuMode == BkBasket.VisuMode.ShowElt) {
                        // An empty column's chest is marked Full instead of opened, which fails
                        // the NotReady test above, so it is not retried.
                        if (iNb > 0) {
                            OpenChest(i, true);
                            SoundMgr.PlaySoundOnCam("Sound/ChestOpen", 0.1f, false, 0.0f);
                        }
                        else {
                            GetChest(i).m_State = BkTrayChest.State.Full;
                        }
                    }
                }
                else if (!m_LChestMustBeOpen[i] && lChest.m_State == BkTrayChest.State.Opened) {
                    OpenChest(i, false);
                    SoundMgr.PlaySoundOnCam("Sound/ChestClose", 0.1f, false, 0.0f);
                }
            }
        }

        public void OpenChest(int _Col, bool _BOpenClose) {
            GetChest(_Col).OpenChest(_BOpenClose);
        }

        /// <summary>
        /// Scans every tray, not just the last line, for a chest in the Opened state.
        /// </summary>
        public bool IsAChestStillOpen() {
            for (int i = 0; i < m_NbColumn; i++) {
                for (int j = 0; j < m_NbLine; j++) {
                    BkTray lTray = GetTray(i, j);
                    if (lTray is BkTrayChest) {
                        if ((lTray as BkTrayChest).m_State == BkTrayChest.State.Opened) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sums the value reported by each line's item manager, chest included.
        /// </summary>
        public float CountValueInColumn(int _Col) {
            float Result = 0;
            for (int i = 0; i < m_NbLine; i++) {
                BkTray lTray = GetTray(_Col, i);
                Result += lTray.itemManager.CountValue();
            }
            return Result;
        }


        /// <summary>
        /// Leaves out the chest line and reads the original numbers from BkLevel, passing whether
        /// the mode is ShowElt.
        /// </summary>
        public int CountOriginalNbInColumn(int _Col) {
            int Result = 0;
            for (int i = 0; i < m_NbLine - 1; i++) {
                BkTray lTray = GetTray(_Col, i);
                Result += BkLevel.Inst.GetOriginalNumber(_Col, i, BkBasket.Inst.GetVisuMode() == BkBasket.VisuMode.ShowElt);
            }
            return Result;
        }

        public int CountNbInColumn(int _Col) {
            int Result = 0;
            for (int i = 0; i < m_NbLine; i++) {
                BkTray lTray = GetTray(_Col, i);
                Result += lTray.itemManager.CountNbItemSigned();
            }
            return Result;
        }
        public int CountNbNegativInColumn(int _Col) {
            int Result = 0;
            for (int i = 0; i < m_NbLine; i++) {
                BkTray lTray = GetTray(_Col, i);
                Result += lTray.itemManager.CountNbNegativeItem();
            }
            return Result;
        }
        /// <summary>
        /// With _AcceptChest false, the chest line is left out of the count.
        /// </summary>
        public int CountNbPositivInColumn(int _Col, bool _AcceptChest = true) {
            int Result = 0;
            for (int i = 0; i < m_NbLine; i++) {
                BkTray lTray = GetTray(_Col, i);
                if (_AcceptChest || !(lTray is BkTrayChest)) {
                    Result += lTray.itemManager.CountNbPositiveItem();
                }
            }
            return Result;
        }
        public int CountNbNegativ() {
            int Result = 0;
            for (int i = 0; i < m_NbColumn; i++) {
                Result += CountNbNegativInColumn(i);
            }
            return Result;
        }

        /// <summary>
        /// 10 to the power of the column, rounded to remove float error from Mathf.Pow: column 1
        /// gives 10 and column 3 gives 1000. The result fits an int only up to column 9.
        /// </summary>
        public static int ColumnBase10(int _Column) {
            return Mathf.RoundToInt(Mathf.Pow(10, _Column));
        }

        public BkTrayChest GetChest(int _Column) {
            return GetTray(_Column, m_NbLine - 1) as BkTrayChest;
        }

        //Tray
        public BkTray GetTray(int _Column, int _Line) {
            // Only upper bounds are checked: too large an index returns null, while a negative one
            // fails in the list lookup.
            if (_Column >= m_NbColumn || _Line >= m_NbLine) {
                return null;
            }
            else {
                return m_LTray[_Line * m_NbColumn + _Column];
            }
        }

        //Width
        public float GetWidth() {
            return m_PosMax.x - m_PosMin.x;
        }
        //Height
        public float GetHeight() {
            return m_PosMax.y - m_PosMin.y;
        }

        public BkTray FindTray(Vector2 Pos) {
            for (int i = 0; i < m_LTray.Count; i++) {
                if (m_LTray[i].ContainsInGlobalExtern(Pos)) {
                    return m_LTray[i];
                }
            }
            return m_LTray[0];
        }
        public BkTray FindTray_ReturnNull(Vector2 Pos) {
            for (int i = 0; i < m_LTray.Count; i++) {
                if (m_LTray[i].ContainsInGlobalExtern(Pos)) {
                    return m_LTray[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the closest internal point among the given trays; with an empty list it returns
        /// Pos itself.
        /// </summary>
        public static Vector3 FindNearestCompatiblePos(List<BkTray> _LTray, Vector3 Pos) {
            float MinDist = float.MaxValue;
            Vector3 PosTmp;
            Vector3 Result = Pos;
            for (int i = 0; i < _LTray.Count; i++) {
                PosTmp = _LTray[i].FindNearestGlobalInternPos(Pos);
                float Dist = Vector3.Distance(PosTmp, Pos);
                if (Dist < MinDist) {
                    MinDist = Dist;
                    Result = PosTmp;
                }
            }
            return Result;
        }

        public bool IsInOneChest(Vector3 Pos) {
            for (int i = 0; i < m_LTray.Count; i++) {
                if (m_LTray[i] is BkTrayChest) {
                    if (m_LTray[i].ContainsInGlobalExtern(Pos)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lists the trays in the same column where an item from _Tray may go. A chest that cannot
        /// take items yields an empty list. From an ordinary tray the chest is left out unless the
        /// column is flagged open and its chest is not Full; starting from the chest line, the
        /// whole column is returned, chest included.
        /// </summary>
        public List<BkTray> FindLCompatibleTray(BkTray _Tray) {
            if (_Tray == null) {
                Debug.Log("Tray null");
            }
            List<BkTray> Result = new List<BkTray>();
            if (_Tray is BkTrayChest && !(_Tray as BkTrayChest).CanPutItemInside()) {
                return Result;
            }
            BkTrayChest lChest = GetChest(_Tray.columnPower);
            if (!(m_LChestMustBeOpen[_Tray.columnPower] &&
                lChest.m_State != BkTrayChest.State.Full) &&
                _Tray.line != m_NbLine - 1) {
                for (int i = 0; i < m_LTray.Count; i++) {
                    if (m_LTray[i].columnPower == _Tray.columnPower && m_LTray[i].line != m_NbLine - 1) {
                        Result.Add(m_LTray[i]);
                    }
                }
            }
            else {
                for (int i = 0; i < m_LTray.Count; i++) {
                    if (m_LTray[i].columnPower == _Tray.columnPower) {
                        Result.Add(m_LTray[i]);
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Keeps a list built by FindLCompatibleTray in step with the chest flag of the column of
        /// its first element: removes the first chest found when the flag is now off, or adds the
        /// chest when the flag is on and the chest is not Full. An empty list is left as it is.
        /// </summary>
        public void UpdateLCompatibleTray(ref List<BkTray> _LTray) {

            if (_LTray.Count == 0) {
                return;
            }

            bool lFound = false;

            for (int i = 0; i < _LTray.Count; i++) {
                if (_LTray[i] is BkTrayChest) {
                    lFound = true;
                    break;
                }
            }

            int lCol = _LTray[0].columnPower;


            if (lFound) {
                //open
                if (!m_LChestMustBeOpen[lCol]) {
                    for (int i = 0; i < _LTray.Count; i++) {
                        if (_LTray[i] is BkTrayChest) {
                            _LTray.RemoveAt(i);
                            return;
                        }
                    }
                }
            }
            else {
                if (m_LChestMustBeOpen[lCol]) {
                    BkTrayChest lChest = GetChest(lCol);
                    if (lChest.m_State != BkTrayChest.State.Full) {
                        _LTray.Add(lChest);
                    }
                }
            }
        }
    }
}
