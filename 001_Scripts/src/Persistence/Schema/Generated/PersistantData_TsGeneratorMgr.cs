/*
 * Saves and restores the state of a GeneratorManager's generators as a keyed list of per-generator
 * data. Export clears the list and rebuilds it by passing each generator to SetItemData, which
 * picks a data class by generator type and stores the entry under the generator's key. Import
 * walks the live generators, finds each one's data through GetItemData, and applies it.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLin.Compression;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Models.Gold;
using TalreLin.BigNumbers.Core.Models.Fishes;
using TalreLin.BigNumbers.Core.Models.Stones;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Core.Client.Runtime;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.Diagnostics.Logs;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.ThirdParty.Persistence;
using TalreLin.BigNumbers.Utilities;

public class PersistantData_TsGeneratorMgr : GeneratorManager.Logic
	{
		public PersistantData_TsGeneratorMgr()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}
		
				
		public override void ExportObjToData(object _stbase)
		{
			// Clearing first means the saved list holds only the generators present now, in their
			// current order.
			m_LDataGenerator.Clear();
			GeneratorManager po_Gth = null;
			
			if(_stbase is MarketShop)
			{
				System.Console.WriteLine("lkkl");
			}
			
			po_Gth = (GeneratorManager)_stbase;
			for(int i = 0; i < po_Gth.m_LGenerator.Count; i++)
			{
				SetItemData(po_Gth.m_LGenerator[i]);
			}
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}

		public void SetItemData(GeneratorBase _DataCounter)
		{
			string l_Key = _DataCounter.m_KeyNameForLD;
			PersistantData_TsGeneratorBase po_DataCounter = null;
			
			if(_DataCounter is MarketShop)
			{
				// Shops and packers get their own data classes, and every other generator uses the
				// base data class.
				po_DataCounter = new PersistantData_MktGeneratorShop();
			}
			else if(_DataCounter is ApplePacker)
			{
				po_DataCounter = new PersistantData_ApToolPacker();
			}
			else
				po_DataCounter = new PersistantData_TsGeneratorBase();
			
			po_DataCounter.ExportObjToData(_DataCounter);
			
			// An existing entry with the same key is overwritten in place, so keys A, B, A give [A
			// (from the third), B].
			for(int i=0; i < m_LDataGenerator.Count; i++)
			{
				if(m_LDataGenerator[i].m_Key == l_Key)
				{
					m_LDataGenerator[i] = po_DataCounter;
					return;
				}
			}
			m_LDataGenerator.Add(po_DataCounter);
		}

        public PersistantData_TsGeneratorBase GetItemData(string _CounterKey)
		{
			// A linear search that returns the first entry with the key, or null if none matches.
			for(int i=0; i < m_LDataGenerator.Count; i++)
			{
				if(m_LDataGenerator[i].m_Key == _CounterKey)
				{
					return m_LDataGenerator[i];
				}
			}
			return null;
		}
	}
	
	public static class TsGeneratorMgr_Extension {
		public static void ImportDataToObj(this GeneratorManager _bd, PersistantData_TsGeneratorMgr tres)
		{
			for(int i = 0; i < _bd.m_LGenerator.Count; i++)
			{
				string l_GeneratorKey = _bd.m_LGenerator[i].m_KeyNameForLD;
				PersistantData_TsGeneratorBase l_GeneratorData = tres.GetItemData(l_GeneratorKey);
				// A generator with no saved entry is reported once and keeps its current state.
				if(l_GeneratorData != null)
				{
				  	_bd.m_LGenerator[i].ImportDataToObj(l_GeneratorData);
				}
        else
        {
          BugFix.ReportOnce("TsGeneratorMgr_ImportDataToObj_Exception", "PersistantData_TsGeneratorBase is null for key " + l_GeneratorKey);
        }
			}
		}
	}
