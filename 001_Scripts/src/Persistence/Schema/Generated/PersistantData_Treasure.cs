/*
 * Root save record that ties every stage record and the global managers together. Export calls
 * SetScene once for each of eleven fixed string keys, passing the stage returned by GetStage for
 * that key. It then exports the diamond, house, counter and tutorial managers and copies
 * m_LastDate. Import reads the same keys back through GetSceneData and ImportDataToScene, skipping
 * keys with no record, then restores the managers in the same order. The key strings link the two
 * sides, so renaming a key means changing both lists.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using TalreLin.Compression;
using Newtonsoft.Json;
using TalreLin.Gameplay.Screens.MockShop;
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

public class PersistantData_Treasure : ScTreasure.Logic
	{
		public readonly PersistantData_BkCounterMgr m_DataBkCounterMgr = new PersistantData_BkCounterMgr();
		public readonly PersistantData_TutoMgr m_DataTutoMgr = new PersistantData_TutoMgr();
    public readonly PersistantData_DiamondManager m_DataDiamondManager = new PersistantData_DiamondManager();
    public readonly PersistantData_HouseManager m_DataHouseManager = new PersistantData_HouseManager();
		/// <summary>
		/// Keyed by the fixed stage names used in export and import, and a repeat SetScene replaces
		/// the entry for its key instead of adding one.
		/// </summary>
		private readonly Dictionary<string, PersistantData_Scene> m_LDataScene = new Dictionary<string, PersistantData_Scene>();
		public int version;
		public bool m_SaveHasBeenInited;
		
		public PersistantData_Treasure()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}
		
		/// <summary>
		/// Excluded from JSON so the stage records are not written a second time through this view
		/// of the dictionary values.
		/// </summary>
		[JsonIgnore]
		public IEnumerable<PersistantData_Scene> Stages { get { return m_LDataScene.Values; } }
		
		
		/// <summary>
		/// The record class is chosen by runtime stage type. A stage that is none of the five
		/// checked types, or a null stage, gets a plain PersistantData_Scene. For a null stage,
		/// that export casts null, matches no branch and leaves an empty record.
		/// </summary>
		public void SetScene(string _SceneKey, Stage _DataScene)
		{
			PersistantData_Scene po_DataScene = null;
			
			if(_DataScene is GoldStage)
			{
				po_DataScene = new PersistantData_GoldStage();
			}
			else if(_DataScene is StStage)
			{
					po_DataScene = new PersistantData_StoneStage();
			}
			else if(_DataScene is AppleStage)
			{
				po_DataScene = new PersistantData_AppleStage();
			}
		  	else if(_DataScene is FishStage)
		  {
		    	po_DataScene = new PersistantData_FishStage();
		  }
		  else if(_DataScene is MarketStage)
		  {
		    	po_DataScene = new PersistantData_MarketStage();
		  }
		  	else
			{
				po_DataScene = new PersistantData_Scene();
			}
			
			if(po_DataScene != null)
			{
				po_DataScene.ExportObjToData(_DataScene);
				// Because entries are overwritten by key, each export replaces the previous record
				// for that stage.
				if(m_LDataScene.ContainsKey(_SceneKey))
					m_LDataScene[_SceneKey] = po_DataScene;
				else
					m_LDataScene.Add(_SceneKey, po_DataScene);
			}
		}

		/// <summary>
		/// Returns null for an unknown key, and ImportDataToScene treats that as nothing to
		/// restore.
		/// </summary>
		public PersistantData_Scene GetSceneData(string _SceneKey)
		{
			if(m_LDataScene.ContainsKey(_SceneKey))
				return m_LDataScene[_SceneKey];
			
			return null;
		}

    public override void ExportObjToData(object _obj)
    {
      ScTreasure l_ScTreasure = (ScTreasure)_obj;
      SetScene("AppleStage", l_ScTreasure.GetStage<AppleStage>());
      SetScene("FishStage", l_ScTreasure.GetStage<FishStage>());
      SetScene("StoneStage", l_ScTreasure.GetStage<StStage>());
      SetScene("GoldStage", l_ScTreasure.GetStage<GoldStage>());
      SetScene("MarketStage", l_ScTreasure.GetStage<MarketStage>());
      SetScene("Market2Stage", l_ScTreasure.GetStage<Market2Stage>());
      SetScene("Market3Stage", l_ScTreasure.GetStage<Market3Stage>());
      SetScene("Market4Stage", l_ScTreasure.GetStage<Market4Stage>());
      SetScene("Market5Stage", l_ScTreasure.GetStage<Market5Stage>());
      SetScene("DiamStage", l_ScTreasure.GetStage<DiamondStage>());
      SetScene("MapStage", l_ScTreasure.GetStage<MapStage>());

      // The managers are read through their static instances, not from the ScTreasure passed in.
      m_DataDiamondManager.ExportObjToData(DiamondProgressionManager.Inst);

      m_DataHouseManager.ExportObjToData(HouseProgressionManager.Inst);
		  m_DataBkCounterMgr.ExportObjToData(BkCounterMgr.Inst);
		  m_DataTutoMgr.ExportObjToData(TutoManager.Instance);
		  m_LastDate = l_ScTreasure.m_Logic.m_LastDate;
    }
	}
	
  public static class ScTresureExtension
  {
    /// <summary>
    /// A null root record returns before any stage or manager is touched.
    /// </summary>
    public static void ImportDataToObj(this ScTreasure.Logic _obj, PersistantData_Treasure _data)
    {
      if (_data == null) return;
      
      _obj.ImportDataToScene<AppleStage>(_data.GetSceneData("AppleStage"));
    	_obj.ImportDataToScene<FishStage>(_data.GetSceneData("FishStage"));
      _obj.ImportDataToScene<StStage>(_data.GetSceneData("StoneStage"));
      _obj.ImportDataToScene<GoldStage>(_data.GetSceneData("GoldStage"));
      _obj.ImportDataToScene<MarketStage>(_data.GetSceneData("MarketStage"));
      _obj.ImportDataToScene<Market2Stage>(_data.GetSceneData("Market2Stage"));
      _obj.ImportDataToScene<Market3Stage>(_data.GetSceneData("Market3Stage"));
      _obj.ImportDataToScene<Market4Stage>(_data.GetSceneData("Market4Stage"));
      _obj.ImportDataToScene<Market5Stage>(_data.GetSceneData("Market5Stage"));
      _obj.ImportDataToScene<DiamondStage>(_data.GetSceneData("DiamStage"));
      _obj.ImportDataToScene<MapStage>(_data.GetSceneData("MapStage"));
	    
      // The managers are restored after all stages, in the same order as in export.
      DiamondProgressionManager.Inst.ImportDataToObj(_data.m_DataDiamondManager);

      HouseProgressionManager.Inst.ImportDataToObj(_data.m_DataHouseManager);
      BkCounterMgr.Inst.ImportDataToObj(_data.m_DataBkCounterMgr);
	    TutoManager.Instance.ImportDataToObj(_data.m_DataTutoMgr);
      _obj.m_LastDate = _data.m_LastDate;
    }
    
    /// <summary>
    /// Looks the stage up through ScTreasure.Inst, not through _obj. The call below binds to the
    /// Stage overload in StageBase_Extension, which then dispatches on the runtime stage type.
    /// </summary>
    public static void ImportDataToScene<T>(this ScTreasure.Logic _obj, PersistantData_Scene _data) where T : Stage
    {
      if (_data == null) return;
      
      ScTreasure.Inst.GetStage<T>().ImportDataToObj(_data);
    }
  }
