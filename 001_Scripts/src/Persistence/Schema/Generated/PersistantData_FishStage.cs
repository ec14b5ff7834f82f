/*
 * Saves and restores a fish stage only through its generator manager. ExportObjToData casts the
 * object to FishStage and exports its generatorManager into m_DataGeneratorMgr. The
 * ImportDataToObj extension sends that nested record back into the same generatorManager. No other
 * fish stage state is written here.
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

public class PersistantData_FishStage : FishStage.Logic
	{
		/// <summary>
		/// Raises an unset (zero) m_DataVersion to 1 and leaves any nonzero value as it is.
		/// </summary>
		public PersistantData_FishStage()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}		
				
				
		public override void ExportObjToData(object _obj)
		{
			// The cast throws InvalidCastException if the object is not a FishStage.
			FishStage l_Stage = (FishStage)_obj;
			
			
			m_DataGeneratorMgr.ExportObjToData(l_Stage.generatorManager);
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}
	}
	
		public static class FishStage_Extension
	{
		public static void ImportDataToObj(this FishStage _obj, PersistantData_FishStage _data)
		{
			_obj.generatorManager.ImportDataToObj(_data.m_DataGeneratorMgr);
		}
	}
