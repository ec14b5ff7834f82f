/*
 * The data class is itself an AppleStage.Logic, so firstTime and the nested data fields are the
 * logic's own. Export copies firstTime and passes the generator and tool managers to their data
 * objects, and the extension restores the same three in that order.
 */
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Apples;

public class PersistantData_AppleStage : AppleStage.Logic
	{
		public PersistantData_AppleStage()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}


		public override void ExportObjToData(object _obj)
		{
			AppleStage l_Stage = (AppleStage)_obj;

			firstTime = l_Stage.m_Logic.firstTime;
			m_DataGeneratorMgr.ExportObjToData(l_Stage.generatorManager);
			m_DataApToolMgr.ExportObjToData(l_Stage.appleToolManager);
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}
	}

		public static class AppleStage_Extension
	{
		public static void ImportDataToObj(this AppleStage _obj, PersistantData_AppleStage _data)
		{
			_obj.m_Logic.firstTime = _data.firstTime;
			_obj.generatorManager.ImportDataToObj(_data.m_DataGeneratorMgr);
			_obj.appleToolManager.ImportDataToObj(_data.m_DataApToolMgr);
		}
	}
