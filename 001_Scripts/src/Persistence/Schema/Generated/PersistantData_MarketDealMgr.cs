/*
 * Copies a market deal manager's current deal in and out of a save record. Export casts the object
 * to MarketDealManager and takes logic.m_CurrentDeal. The ImportDataToObj extension writes that
 * value back to the same field.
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

public class PersistantData_MarketDealMgr : MarketDealManager.Logic
	{
		public PersistantData_MarketDealMgr()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}
		
				
		public override void ExportObjToData(object _stbase)
		{
			MarketDealManager m_MktDealMgr = (MarketDealManager)_stbase;
			
			// Only m_CurrentDeal is taken from the manager's logic, and every other field of that
			// logic is skipped.
			m_CurrentDeal    = m_MktDealMgr.logic.m_CurrentDeal;
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}

	}
	
	public static class MarketDealMgr_Extension {
		public static void ImportDataToObj(this MarketDealManager _bd, PersistantData_MarketDealMgr tres)
		{
      _bd.logic.m_CurrentDeal = tres.m_CurrentDeal;
		}
	}
