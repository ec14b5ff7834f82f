/*
 * Builds and runs one basket level. Create sizes the play area from the basket's size, then makes
 * the tray manager and its transformers. The AddItem methods fill trays with counts split into
 * decimal digits, one digit per column, and the goal and original-number helpers read per-column
 * digits back. Update and FixedUpdate do nothing until Create has set m_TrayMgr, so Create must
 * run first. The static Inst points at the most recently constructed level, and BkTransfo2 reaches
 * the tray manager through it.
 */
using UnityEngine;
using TalreLin.BigNumbers.Core.Models;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class BkLevel
    {
        public static BkLevel Inst;

        public BkTrayMgr m_TrayMgr;
        public BkTransfo2Mgr m_TransfoMgr;

        public BkHand m_Hand = new BkHand();

        private Vector3 m_PosMin;
        private Vector3 m_PosMax;

        public BkLevel()
        {
            Inst = this;
        }

        public void Update()
        {
            if (m_TrayMgr != null)
            {
                // The hand is updated before the transformer manager, so the transformers work
                // with this frame's hand state.
                m_Hand.Update();
                m_TransfoMgr.Update(m_TrayMgr, m_Hand);
            }
        }

        public void FixedUpdate()
        {
            if (m_TrayMgr != null)
            {
                m_TrayMgr.Update();
            }
        }

        public void Clear()
        {
            // Only grandchildren of the Created object are destroyed, so its child containers stay
            // in place for the next level. Unity delays destruction to the end of the frame, so
            // the child counts do not shrink during the loops.
            var go = GameObject.Find("Basket/Created");

            for (int i = 0; i < go.transform.childCount;i++ )
            {
                var t = go.transform.GetChild(i);

                for (int j = 0; j < t.childCount; j++)
                    GameObject.DestroyObject(t.GetChild(j).gameObject);
            }
        }

        public void Create(int _NbColumn, int _NbLine, Core.Models.Model _Type)
        {
            // Example with a basket of size 10 by 8 and three columns: max is (4.2, 4, 0) and min
            // is (-2.52, -4, -4). A single column narrows max x to 2.5.
            m_PosMax.x = BkBasket.Inst.GetSize().x * 0.42f;
            m_PosMax.y = BkBasket.Inst.GetSize().y * 0.5f;
            if (_NbColumn == 1)
                m_PosMax.x = BkBasket.Inst.GetSize().x * 0.25f;
            m_PosMax.z = 0;

            m_PosMin.x = -m_PosMax.x * 0.6f;
            m_PosMin.y = -m_PosMax.y;
            m_PosMin.z = -4;
         
            m_TrayMgr = new BkTrayMgr(_NbColumn, _NbLine, m_PosMin, m_PosMax);
            m_TransfoMgr = new BkTransfo2Mgr(m_TrayMgr);
            // CreateTransfo is given the column count minus one.
            m_TransfoMgr.CreateTransfo(_NbColumn - 1, m_PosMin, m_PosMax, false);
        }

        public void AddItemInTray(int WhichColumn, int WhichLine, int Nb, bool _PutInOrder)
        {
            BkTray t = m_TrayMgr.GetTray(WhichColumn, WhichLine);
            if (t != null)
            {
                t.CreateItem(Nb, _PutInOrder);
            }
        }

        public void AddItemInLine(int WhichLine, int Nb, bool _DoPacks, bool _PutInOrder)
        {
            int remainingValue = Nb;

            // With packs, Nb is split into decimal digits, with the units going to column 0. For
            // example, 347 over three columns gives 7, 4 and 3, and any digits beyond the last
            // column are dropped. Without packs, the whole count goes to column 0.
            if (_DoPacks)
            {
                for (int i = 0; i < m_TrayMgr.m_NbColumn; i++)
                {
                    int nb = remainingValue % 10;
                    remainingValue /= 10;
                    AddItemInTray(i, WhichLine, nb, _PutInOrder);
                }
            }
            else
            {
                AddItemInTray(0, WhichLine, Nb, _PutInOrder);
            }
        }

        public void AddItemInLine(int WhichLine, int[] NbPerColumn, bool _PutInOrder)
        {
            // Only the first min(column count, array length) entries are used.
            int bound = m_TrayMgr.m_NbColumn < NbPerColumn.Length ? m_TrayMgr.m_NbColumn : NbPerColumn.Length;

            for (int i = 0; i < bound; i++)
            {
                int nb = NbPerColumn[i];
                AddItemInTray(i, WhichLine, nb, _PutInOrder);
            }
        }

        public void SetGoalValue(int _V)
        {
            int f = 1;
            for (int i = 0; i < m_TrayMgr.m_NbColumn; i++)
            {
                // Each chest gets one digit of the goal, so 125 over three columns gives chests 5,
                // 2 and 1.
                m_TrayMgr.GetChest(i).SetGoalValue((_V / f) % 10);
                f *= 10;
            }
        }

        public int GetGoalTransfo(int _Column, bool _IsAddition)
        {
            int f = 1;
            int val = 0;
            // For addition, the original counts of columns 0 to _Column are summed as a number and
            // divided by the next power of ten, which gives the carry out of _Column: 7 and 5 in
            // column 0 make 12, and 12 / 10 = 1. For subtraction, the result is 1 when that
            // partial number is negative and 0 otherwise.
            if (_IsAddition)
            {
                for (int i = 0; i <= _Column; i++)
                {
                    int nb = m_TrayMgr.CountOriginalNbInColumn(i);
                    val += nb * f;
                    f *= 10;
                }
                return val / f;
            }
            else
            {
                for (int i = 0; i <= _Column; i++)
                {
                    int nb = m_TrayMgr.CountNbInColumn(i);
                    val += nb * f;
                    f *= 10;
                }
                if (val < 0) return 1;
                return 0;
            }
        }

        public float GetCollumnWidth()
        {
            // With the example bounds above, (4.2 + 2.52) / 3 = 2.24.
            return (m_PosMax.x - m_PosMin.x) / (float)m_TrayMgr.m_NbColumn;
        }

        public int GetOriginalNumber(int _Collumn, int _Line, bool _AcceptSup10)
        {
            int MaxLine = m_TrayMgr.m_NbLine;
            var counter = BkBasket.Inst.GetCurrentCounter();

            // The last line is the goal and starts at 0. When _AcceptSup10 is set, the line above
            // it gets the raw unknown count of the column, which can exceed 9.
            if (_Line == MaxLine - 1)//Goal
                return 0;

            if ((_Line == MaxLine - 2) & _AcceptSup10)//Staring
                return counter.GetNbUnknownInColumn(_Collumn);

            int val = 0;
            if (MaxLine == 2)
                val = counter.GetTotalUnknown();
            else if (_Line == 0)
                val = counter.GetNb();
            else
                val = counter.GetTotalUnknown();

            int f = BkTrayMgr.ColumnBase10(_Collumn);

            // Negative values keep their sign, so -345 in column 1 gives -4.
            if (val < 0)
                return -(( -val / f) % 10);
            else
			    return (val / f) % 10;
        }
    }
}
