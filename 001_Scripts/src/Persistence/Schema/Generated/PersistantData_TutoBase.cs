/*
 * Stores one tutorial's understood flag. Export reads m_IsUnderstood from the tutorial's
 * m_PersitantData into this record. The ImportDataToObj extension ignores a null record and
 * otherwise applies the flag through SetUnderstood instead of writing a field. The tutorial
 * manager record builds one of these for each tracked tutorial.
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

public class PersistantData_TutoBase : TutoBase.Logic
	{
		public PersistantData_TutoBase()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}
		
                
		public override void ExportObjToData(object _stbase)
		{
            TutoBase tuto = ( TutoBase )_stbase;

            m_IsUnderstood = tuto.m_PersitantData.m_IsUnderstood;
        }

		public override void UpgradeData()
		{
			base.UpgradeData();
		}

    }
	
	public static class TutoBase_Extension {
		public static void ImportDataToObj(this TutoBase _obj, PersistantData_TutoBase _data)
	    {
        if (_data == null) return;

			  // Applying the flag through SetUnderstood means any logic inside that method also
			  // runs on load.
			  _obj.SetUnderstood(_data.m_IsUnderstood);
		}
	}
