/*
 * Each model from 0 to GetNbModel() - 1 has its counter saved under the enum member's name, and
 * import looks the counters up by the same names. Renaming a Model member therefore loses its
 * saved counter, and a missing name hands SetCounter null.
 */
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models;

// The counters by model name, and the most cash ever held
public class PersistantData_BkCounterMgr : PersistantData_Base
	{
		public float m_maxCashEverHeld;
		public Dictionary<string, PersistantData_BkCounter> m_LItemData = new Dictionary<string, PersistantData_BkCounter>();

		public PersistantData_BkCounterMgr()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}


		public override void ExportObjToData(object _obj)
		{
			BkCounterMgr l_CounterMgr = (BkCounterMgr)_obj;

			// Casting the index to Model relies on Model counting up from 0 without gaps.
			for (int i = 0; i < ModelUtility.GetNbModel(); i++)
			{
				SetData(((Model)i).ToString(), l_CounterMgr.GetCounter((Model)i));
			}
			m_maxCashEverHeld = l_CounterMgr.MaxCashEverHeld;
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}

		public void SetData(string _ModelName, BkCounter _Counter)
		{
			// A new data object is made on each call, so saving the same name twice keeps only the
			// last counter.
			PersistantData_BkCounter po_DataCounter = new PersistantData_BkCounter();

			po_DataCounter.ExportObjToData(_Counter);

			m_LItemData[_ModelName] = po_DataCounter;
		}

		public PersistantData_BkCounter GetData(string _ModelName)
		{
			if (m_LItemData.ContainsKey(_ModelName))
				return m_LItemData[_ModelName];

			return null;
		}
	}

	public static class BkCounterMgr_Extension {
		public static void ImportDataToObj(this BkCounterMgr _obj, PersistantData_BkCounterMgr _data)
		{
			for (int i = 0; i < ModelUtility.GetNbModel(); i++)
			{
				_obj.SetCounter((Model)i, _data.GetData(((Model)i).ToString()));
			}
			_obj.MaxCashEverHeld = _data.m_maxCashEverHeld;
		}
	}
