/*
 * Adds the deal manager to generator persistence for market shops. Export first runs the base
 * generator export, then stores the shop's dealManager in m_DataMarketMgr. The ImportDataToObjSHOP
 * extension restores only that deal manager. The generator import calls it when the generator is a
 * MarketShop.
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

public class PersistantData_MktGeneratorShop : MarketShop.Logic
	{
		public PersistantData_MktGeneratorShop()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}
		
				
		public override void ExportObjToData(object _obj)
		{
			// The base call runs before the cast, so the common generator fields are captured even
			// on the early-return path.
			base.ExportObjToData(_obj);
			MarketShop po_Gth = (MarketShop)_obj;
			
			// A null _obj casts to null without throwing, and this return then skips the deal
			// export.
			if(po_Gth == null)
			{
				return;
			}
			
			
			m_DataMarketMgr.ExportObjToData(po_Gth.dealManager);
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}

	}
	
	public static class MktGeneratorShop_Extension {
		public static void ImportDataToObjSHOP(this MarketShop _bd, PersistantData_MktGeneratorShop tres)
		{
			// A null record leaves the shop's deal manager as it is.
			if(tres == null)
			{
				return;
			}
				
			_bd.dealManager.ImportDataToObj(tres.m_DataMarketMgr);
		}
	}
