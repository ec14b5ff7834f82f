// The base of the persisted data: each class copies its object's state in ExportObjToData, and an extension
// ImportDataToObj copies it back. Json.NET keeps all its fields, the private ones too.
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
public class PersistantData_Base
	{
		public int m_DataVersion;

		public virtual void ExportObjToData(object _obj)
		{
		}

		public virtual void UpgradeData()
		{
		}
	}
