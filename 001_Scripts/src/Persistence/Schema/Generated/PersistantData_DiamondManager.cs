/*
 * The data class is a DiamondProgressionManager.Save, so export copies level, achieved, state and
 * gameFinished from the manager's save into itself. Import does not assign them directly but
 * passes all four to InitializeLevel.
 */
using TalreLin.BigNumbers.Core.Progression;

public class PersistantData_DiamondManager : DiamondProgressionManager.Save
	{
		public PersistantData_DiamondManager()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}


		public override void ExportObjToData(object _obj)
		{
			DiamondProgressionManager l_Manager = (DiamondProgressionManager)_obj;

			level = l_Manager.save.level;
			achieved = l_Manager.save.achieved;
			state = l_Manager.save.state;
			gameFinished = l_Manager.save.gameFinished;
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}
	}

	public static class DiamondManager_Extension
	{
		public static void ImportDataToObj(this DiamondProgressionManager _obj, PersistantData_DiamondManager _data)
		{
			_obj.InitializeLevel(_data.level, _data.achieved, _data.state, _data.gameFinished);
		}
	}
