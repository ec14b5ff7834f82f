/*
 * Persists the stone tool manager through its packer. Both directions first call InitializePointer
 * on the live manager, then export m_Packer into m_DataPacker or import it back. A null
 * m_DataPacker on import is reported through BugFix.ReportOnce under a fixed key instead of
 * throwing. In that case the packer keeps its current state.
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

public class PersistantData_StToolMgr : PersistantData_Base
	{
    public PersistantData_ApToolPacker m_DataPacker = new PersistantData_ApToolPacker();
    
		public PersistantData_StToolMgr()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}
		
				
		public override void ExportObjToData(object _stbase)
		{
			StToolMgr l_ToolMgr = (StToolMgr)_stbase;
			// Called before m_Packer is read, in both export and import, so it must stay first if
			// either method changes.
			l_ToolMgr.InitializePointer();
      m_DataPacker.ExportObjToData(l_ToolMgr.m_Packer);
		}
	
		public override void UpgradeData()
		{
			base.UpgradeData();
		}
		
	}
	
	public static class StToolMgr_Extension {
		public static void ImportDataToObj(this StToolMgr _bd, PersistantData_StToolMgr tres)
		{
			_bd.InitializePointer();
      // The field starts non-null but is public and assignable, so it can arrive null.
      if (tres.m_DataPacker != null)
      {
        _bd.m_Packer.ImportDataToObj(tres.m_DataPacker);
      }
      else
      {
        BugFix.ReportOnce("StToolMgrPersistantDataException", "The m_Packer field is null within the PersistantData");
      }
    }
	}
