/*
 * Merges the house progression manager's per-house entries into this record, matched by house
 * name. Export walks each entry in the live manager's save. It reuses a stored HouseSave with the
 * same name found through GetHouseSave, or creates and appends one, then copies state,
 * elementIndex and candies into it. Import hands the whole record to LoadDataToSave.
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

public class PersistantData_HouseManager : HouseProgressionManager.Save
	{
		public PersistantData_HouseManager()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}		
				
				
		public override void ExportObjToData(object _obj)
		{
			HouseProgressionManager l_Stage = (HouseProgressionManager)_obj;

            // Entries already stored but missing from the live manager stay in houseSaves, because
            // the loop only updates or appends.
            foreach (var item in l_Stage.save.houseSaves)
            {
                HouseProgressionManager.HouseSave saveHouse = GetHouseSave(item.name);
                // With live houses A and B and only A stored, A is updated in place and B is
                // added, which leaves two entries.
                if(saveHouse == null)
                {
                    saveHouse = new HouseProgressionManager.HouseSave(item.name);
                    houseSaves.Add(saveHouse);
                }

                saveHouse.state        = item.state;
                saveHouse.elementIndex = item.elementIndex;
                saveHouse.candies      = item.candies;
            }
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}
	}
	
		public static class HouseManager_Extension
	{
		public static void ImportDataToObj(this HouseProgressionManager _obj, PersistantData_HouseManager _data)
		{
            _obj.LoadDataToSave(_data);
        }
	}
