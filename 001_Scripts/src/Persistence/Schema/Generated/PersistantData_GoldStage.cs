/*
 * Mirrors a gold stage's save block field by field. ExportObjToData reads level, nbGold, nbRocks,
 * ticks, state and saved from the stage's save object into this record's inherited fields. The
 * ImportDataToObj extension passes the same six values to InitializeFromSave instead of assigning
 * them directly.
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

public class PersistantData_GoldStage : GoldStage.Save
	{
		public PersistantData_GoldStage()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}
		
				
		public override void ExportObjToData(object _obj)
		{
			GoldStage l_Stage = (GoldStage)_obj;
			
			// Values are copied one by one, so a field added to the save block is lost unless it
			// is added here and in the import call.
			level = l_Stage.save.level;
			nbGold = l_Stage.save.nbGold;
			nbRocks = l_Stage.save.nbRocks;
			ticks = l_Stage.save.ticks;
			state = l_Stage.save.state;
			saved = l_Stage.save.saved;
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}
	}
	
		public static class GoldStage_Extension
	{
		public static void ImportDataToObj(this GoldStage _obj, PersistantData_GoldStage _data)
		{
			// The argument order differs from the export order, with state before ticks, so both
			// lists must change together.
			_obj.InitializeFromSave(_data.level, _data.nbGold, _data.nbRocks, _data.state, _data.ticks, _data.saved);
		}
	}
