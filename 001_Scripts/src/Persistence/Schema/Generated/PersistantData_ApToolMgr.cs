/*
 * Saves the apple tool manager by handing its accountant and its packer to their own data objects,
 * and the extension restores them in the same order. Both sides call InitializePointer on the
 * manager before reaching m_Accountant and m_Packer.
 */
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Apples;

public class PersistantData_ApToolMgr : PersistantData_Base
	{
		public PersistantData_TsGeneratorBase m_DataAccountant = new PersistantData_TsGeneratorBase();
		public PersistantData_ApToolPacker m_DataPacker = new PersistantData_ApToolPacker();

		public PersistantData_ApToolMgr()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}


		public override void ExportObjToData(object _obj)
		{
			AppleToolManager l_ToolMgr = (AppleToolManager)_obj;
			l_ToolMgr.InitializePointer();
			m_DataAccountant.ExportObjToData(l_ToolMgr.m_Accountant);
			m_DataPacker.ExportObjToData(l_ToolMgr.m_Packer);
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}
	}

	public static class ApToolMgr_Extension {
		public static void ImportDataToObj(this AppleToolManager _bd, PersistantData_ApToolMgr tres)
		{
			_bd.InitializePointer();
			_bd.m_Accountant.ImportDataToObj(tres.m_DataAccountant);
			_bd.m_Packer.ImportDataToObj(tres.m_DataPacker);
		}
	}
