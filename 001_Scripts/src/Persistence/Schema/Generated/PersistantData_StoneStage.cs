/*
 * Saves and restores a stone stage: the current mini scene value, the tool manager and a summary
 * of each mini scene. Export clears m_DataMiniScenes and rebuilds it from m_LMiniScene. Each live
 * rock becomes a PersistantData_StGeneratorRock, and each null slot becomes a finished entry.
 * Import empties the live list, recreates the mini scenes in saved order through
 * CreateNextMiniScene, and then sets m_Loading.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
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

public class PersistantData_StoneStage : StStage.Logic
	{
		public PersistantData_StoneStage()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}		
				
				
		public override void ExportObjToData(object _obj)
		{
			StStage l_Stage = (StStage)_obj;
			
			m_CurrentMiniScene = l_Stage.m_Logic.m_CurrentMiniScene;
			m_DataStToolMgr.ExportObjToData(l_Stage.m_ToolMgr);
      // Clearing first stops a repeated export from appending duplicate mini scenes to the same
      // record.
      m_DataMiniScenes.Clear();

      foreach (StMiniScene miniScene in l_Stage.m_LMiniScene)
      {
        var serializedMiniScene = new PersistantData_StMiniScene();
        if (miniScene != null)
        {
          foreach (StGeneratorRock item in miniScene.m_LGenerator)
          {
            var exploded = item.HasExploded();
            // nbStonesLeft counts the non-null entries in m_LItem. For example, m_LItem of [stone,
            // null, stone] with m_MaxItem 5 stores nbStones 5 and nbStonesLeft 2.
            serializedMiniScene.rocks.Add(new PersistantData_StGeneratorRock(exploded, item.m_Logic.m_MaxItem, item.m_LItem.FindAll(i => i != null).Count));
          }
        }
        else
        {
          // A null slot is saved as a finished entry with no rocks, which keeps list positions
          // aligned with m_LMiniScene.
          serializedMiniScene.finished = true;
        }

        m_DataMiniScenes.Add(serializedMiniScene);
      }      
		}

		public override void UpgradeData()
		{
			base.UpgradeData();
		}
    
	}
	
		public static class StStage_Extension
	{
		public static void ImportDataToObj(this StStage _obj, PersistantData_StoneStage _data)
		{
      // The tool manager is restored before any mini scene is rebuilt.
      _obj.m_Logic.m_CurrentMiniScene = _data.m_CurrentMiniScene;
			_obj.m_ToolMgr.ImportDataToObj(_data.m_DataStToolMgr);
      // The live list is emptied before the loop, so only the saved mini scenes are recreated.
      _obj.m_LMiniScene.Clear();

      for (var i = 0; i < _data.m_DataMiniScenes.Count; i++)
      {
        var data = _data.m_DataMiniScenes[i];
        _obj.CreateNextMiniScene(data.rocks, data.finished, false);
      }
      
	    // Set only after every saved mini scene has gone through CreateNextMiniScene.
	    _obj.m_Loading = true;
	  }
	}
  
	/// <summary>
	/// Per-rock summary: whether the rock exploded, its m_MaxItem stored as nbStones, and its count
	/// of non-null items stored as nbStonesLeft.
	/// </summary>
	public class PersistantData_StGeneratorRock
	{
		public bool exploded;
		public int nbStones;
		public int nbStonesLeft;
	  
		public PersistantData_StGeneratorRock(bool exploded, int nbStones, int nbStonesLeft)
		{
			this.exploded = exploded;
			this.nbStones = nbStones;
			this.nbStonesLeft = nbStonesLeft;
		}	  
	}
