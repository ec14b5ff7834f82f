/*
 * Per-generator save record. Export copies the common logic fields: key, max item, order, state,
 * previous state, cost, cost model name, construction delay and state length. It adds apple timing
 * data for AppleTree and stone counts for StGeneratorRock. Import writes the common fields back,
 * then runs every matching type branch: the shop and packer extensions, the apple data with a
 * loading flag, and the rock counters. A rock whose strokes have reached its limit explodes at
 * once.
 */
using System.Diagnostics;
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
using UnityEngine;
using TalreLin.BigNumbers.Utilities;

public class PersistantData_TsGeneratorBase : GeneratorBase.Logic
	{
		public PersistantData_TsGeneratorBase()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}	
				
				
		public override void ExportObjToData(object _stbase)
		{
			GeneratorBase m_Generator = (GeneratorBase)_stbase;
			
			if(m_Generator == null)
			{
				UnityEngine.Debug.Log("Error while loading generator");
			}
			
			// m_Key comes from m_KeyNameForLD, the same value the generator manager uses to find
			// this record on import.
			m_Key = m_Generator.m_KeyNameForLD;
			m_MaxItem = m_Generator.m_Logic.m_MaxItem;
			m_Order = m_Generator.m_Logic.m_Order;
			m_State = m_Generator.m_Logic.m_State;
			m_StatePrec = m_Generator.m_Logic.m_StatePrec;
			m_Cost = m_Generator.m_Logic.m_Cost;
			m_CostModelName = m_Generator.m_Logic.m_CostModelName;
			m_DelayConstructing = m_Generator.m_Logic.m_DelayConstructing;
      		m_StateLength = m_Generator.m_Logic.m_StateLength;
			
			
			if(m_Generator is AppleTree)
			{
				AppleTree cellTest = m_Generator as AppleTree;
      	
      			m_AppleGrowingDelay = cellTest.m_Logic.m_AppleGrowingDelay;
				// Both lists are cleared and refilled element by element, so an earlier export
				// into this record leaves nothing behind.
				m_AppleTicks.Clear();
				m_AppleStates.Clear();
				
				foreach(var item in cellTest.m_Logic.m_AppleTicks)
				{
					m_AppleTicks.Add(item);
				}
				foreach(var item in cellTest.m_Logic.m_AppleStates)
				{
					m_AppleStates.Add(item);
				}
			}
			
		    if (m_Generator is StGeneratorRock)
		      {
		        // Stones left is read from the rock's logic and strokes from the rock itself,
		        // while import writes strokes to both places.
		        m_StonesLeft = (m_Generator as StGeneratorRock).m_Logic.m_StonesLeft;
		        m_StoneStrokesSustained = (m_Generator as StGeneratorRock).m_NbStrokeSustained;
		      }
		}
		
		public override void UpgradeData()
		{
			base.UpgradeData();
		}
	}
	
	public static class TsGeneratorBase_Extension {
		public static void ImportDataToObj(this GeneratorBase _bd, PersistantData_TsGeneratorBase data)
		{
			if(data == null)
			{
				return;
			}

			// On import through the generator manager, this record was found by the generator's
			// m_KeyNameForLD, so the key written here equals that name.
			_bd.m_Logic.m_Key = data.m_Key;
			_bd.m_Logic.m_MaxItem = data.m_MaxItem;
			_bd.m_Logic.m_Order = data.m_Order;
			_bd.m_Logic.m_State = data.m_State;
			_bd.m_Logic.m_StatePrec = data.m_StatePrec;
			_bd.m_Logic.m_Cost = data.m_Cost;
			_bd.m_Logic.m_CostModelName = data.m_CostModelName;
			_bd.m_Logic.m_DelayConstructing = data.m_DelayConstructing;
			_bd.m_Logic.m_StateLength = data.m_StateLength;

			// These are separate ifs, not else-ifs, so a generator matching several types runs
			// every matching branch.
			if(_bd is MarketShop)
			{
				((MarketShop)_bd).ImportDataToObjSHOP((PersistantData_MktGeneratorShop)data);
			}
			if(_bd is ApplePacker)
			{
				((ApplePacker)_bd).ImportDataToObjPACKER((PersistantData_ApToolPacker)data);
			}
			if(_bd is AppleTree)
			{
				AppleTree cellTest = _bd as AppleTree;
      	
      			cellTest.m_Logic.m_AppleGrowingDelay = data.m_AppleGrowingDelay;
      			cellTest.m_Logic.m_AppleTicks = data.m_AppleTicks;
      			cellTest.m_Logic.m_AppleStates = data.m_AppleStates;
				// Set last in this branch, after the growing delay and both lists are restored.
				cellTest.m_loading = true;
			}
		    if (_bd is StGeneratorRock)
		      {
		        StGeneratorRock rock = _bd as StGeneratorRock;
				rock.m_Logic.m_StonesLeft = data.m_StonesLeft;
				rock.m_Logic.m_StoneStrokesSustained = data.m_StoneStrokesSustained;
				rock.m_NbStrokeSustained = data.m_StoneStrokesSustained;
				
				// A rock that has taken enough strokes is broken and explodes
				if(rock.m_Logic.m_StoneStrokesSustained >= rock.LimitOfStroke())
				{
					// If LimitOfStroke() returns 3, three saved strokes make the rock explode on
					// load with its saved m_StonesLeft, and two strokes leave it whole.
					rock.DoExplose(rock.m_Logic.m_StonesLeft, false);
				}
		      }
		}
	
	}
