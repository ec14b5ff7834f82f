/*
 * Copies the counter logic's count, its total of unknowns and its unknowns per column. The array
 * is cloned so that later changes to the live counter leave the saved copy alone.
 */
using TalreLin.BigNumbers.Core.Basket;

public class PersistantData_BkCounter : BkCounter.Logic
	{
		public PersistantData_BkCounter()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}


		public override void ExportObjToData(object _obj)
		{
			BkCounter l_Counter = (BkCounter)_obj;

			m_Nb = l_Counter.m_Logic.m_Nb;
			m_TotalUnknown = l_Counter.m_Logic.m_TotalUnknown;
			m_ANbUnknownPerColumn = (int[])l_Counter.m_Logic.m_ANbUnknownPerColumn.Clone();
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}
	}
