/*
 * Export keeps only how many items sit in the packer and the model of the first one. Import
 * creates that many items of that model at the packer's position and sends each one into the
 * packer through an action, so a packer that held mixed models comes back holding only the first
 * item's model.
 */
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Apples;

// A packer (apples or stones) and the items waiting in it for a pack of ten
public class PersistantData_ApToolPacker : PersistantData_TsGeneratorBase
	{
		public Model m_ItemModel;
		public int m_NbItemInPacker;

		public PersistantData_ApToolPacker()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}


		public override void ExportObjToData(object _stbase)
		{
			base.ExportObjToData(_stbase);
			ApplePacker l_Packer = (ApplePacker)_stbase;

			// Null slots are left out of the count.
			var l_LItem = l_Packer.GetLItem().FindAll(i => i != null);
			m_NbItemInPacker = l_LItem.Count;
			if (l_LItem.Count > 0)
			{
				m_ItemModel = l_LItem[0].GetModelName();
			}
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}
	}

	public static class ApToolPacker_Extension {
		public static void ImportDataToObjPACKER(this ApplePacker _bd, PersistantData_ApToolPacker tres)
		{
			for (int i = 0; i < tres.m_NbItemInPacker; i++)
			{
				ItemBase l_Item = ModelBank.GetModel(tres.m_ItemModel).CreateItem(_bd.gameObject, _bd.transform.position, 0, ItemBase.ModelType.Positiv);
				_bd.CreateActionGoToPacker(l_Item);
			}
		}
	}
