/*
 * Converts stage objects to and from saved data by checking each stage's runtime type and handing
 * it to the matching stage-specific data class. Export goes through
 * PersistantData_Scene.ExportObjToData, and import goes through the ImportDataToObj extension on
 * Stage. Both cover the same five stage types in the same order.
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

public class PersistantData_Scene : Stage.StageBase_Logic
	{
		public PersistantData_Scene()
		{
			// A zero version means no version has been set yet, so a new instance starts at
			// version 1.
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}		
				
				
		public override void ExportObjToData(object _obj)
		{
			// Each branch casts this to a stage-specific data class, so this data object must
			// already be the subclass that matches the stage's type. A stage of none of the five
			// types is not exported.
			Stage l_Stage = (Stage)_obj;
			if(l_Stage is GoldStage)
				((PersistantData_GoldStage)this).ExportObjToData(l_Stage);
			else if(l_Stage is StStage)
				((PersistantData_StoneStage)this).ExportObjToData(l_Stage);
			else if(l_Stage is AppleStage)
				((PersistantData_AppleStage)this).ExportObjToData(l_Stage);
			else if(l_Stage is FishStage)
				((PersistantData_FishStage)this).ExportObjToData(l_Stage);
			else if(l_Stage is MarketStage)
				((PersistantData_MarketStage)this).ExportObjToData(l_Stage);
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}
	}
	
		public static class StageBase_Extension
	{
		public static void ImportDataToObj(this Stage _obj, PersistantData_Scene _data)
		{
			// Mirrors the export dispatch, and a stage of any other type imports nothing.
			if(_obj is GoldStage)
				((GoldStage)_obj).ImportDataToObj((PersistantData_GoldStage)_data) ;
			else if(_obj is StStage)
				((StStage)_obj).ImportDataToObj((PersistantData_StoneStage)_data);
			else if(_obj is AppleStage)
				((AppleStage)_obj).ImportDataToObj((PersistantData_AppleStage)_data);
			else if(_obj is FishStage)
				((FishStage)_obj).ImportDataToObj((PersistantData_FishStage)_data);
			else if(_obj is MarketStage)
				((MarketStage)_obj).ImportDataToObj((PersistantData_MarketStage)_data);
		}
	}
