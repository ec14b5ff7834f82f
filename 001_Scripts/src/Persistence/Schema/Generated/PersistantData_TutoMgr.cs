/*
 * Saves the tutorial manager as one PersistantData_TutoBase per tracked tutorial, keyed by
 * System.Type, plus three global tutorial values from TutoGlobal.Inst. Export calls SetItemData
 * for five fixed tutorial types. Each call builds and exports a fresh record, replacing any
 * earlier one under the same type. GetItemData returns the record for a type, or null. On load,
 * the treasure record passes this record to TutoManager.Instance.ImportDataToObj.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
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

public class PersistantData_TutoMgr : PersistantData_Base
	{
        public bool m_HasClickGoToMap;
        public bool m_HasWonOneCoin;
        public int  m_MapVisitCounter;
        
		/// <summary>
		/// Keyed by the typeof of each tutorial class, so each of the five types holds at most one
		/// record.
		/// </summary>
		private readonly Dictionary<System.Type, PersistantData_TutoBase> m_LItemData = new Dictionary<System.Type, PersistantData_TutoBase>();
        
		public PersistantData_TutoMgr()
		{
			if (m_DataVersion == 0)
			{
				m_DataVersion = 1;
			}
		}
	           
        public override void ExportObjToData(object _obj)
        {
            TutoManager m_TutoMgr = (TutoManager)_obj;

            SetItemData( typeof(TutoClicPosition_Back), m_TutoMgr.m_TutoClicPosition_Back);
            SetItemData( typeof(TutoClicPosition_OpenCountingPanel), m_TutoMgr.m_TutoClicPosition_OpenCountingPanel);
            SetItemData( typeof(TutoClicPosition_AppleOnTree), m_TutoMgr.m_TutoClicPosition_AppleOnTree );
            SetItemData( typeof(TutoClicPosition_AppleOnFloor), m_TutoMgr.m_TutoClicPosition_AppleOnFloor);
            SetItemData( typeof(TutoClicListPosition_Counting), m_TutoMgr.m_TutoClicListPosition_Counting);

            // These three values come from the TutoGlobal singleton, not from the TutoManager
            // passed in.
            m_HasClickGoToMap = TutoGlobal.Inst.m_HasClickGoToMap;
            m_HasWonOneCoin   = TutoGlobal.Inst.m_HasWonOneCoin;
            m_MapVisitCounter = TutoGlobal.Inst.m_MapVisitCounter;
        }

        public override void UpgradeData()
        {
            base.UpgradeData();
        }

        /// <summary>
        /// The caller supplies the type key separately from the tutorial object. A new record
        /// replaces any earlier one under that key instead of merging with it.
        /// </summary>
        public void SetItemData(System.Type _CounterKey, TutoBase _DataCounter)
        {
            PersistantData_TutoBase po_DataCounter = new PersistantData_TutoBase();

            po_DataCounter.ExportObjToData(_DataCounter);

            if (m_LItemData.ContainsKey(_CounterKey))
                m_LItemData[_CounterKey] = po_DataCounter;
            else
                m_LItemData.Add(_CounterKey, po_DataCounter);
        }

        /// <summary>
        /// Returns null for a type never passed to SetItemData, and the TutoBase import treats null
        /// as nothing to apply.
        /// </summary>
        public PersistantData_TutoBase GetItemData(System.Type _CounterKey)
        {
            if (m_LItemData.ContainsKey(_CounterKey))
                return m_LItemData[_CounterKey];

            return null;
        }
    }
