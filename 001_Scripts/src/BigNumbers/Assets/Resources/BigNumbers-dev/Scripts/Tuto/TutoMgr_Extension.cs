/*
 * Restores saved tutorial state into a TutoManager. Each of the five click tutorials cached by the
 * manager receives the saved entry for its own type. Three global progress values are then copied
 * onto TutoGlobal: the map click flag, the first coin flag and the map visit counter.
 */
using UnityEngine;
using TalreLin.BigNumbers.Core.Progression;

/// <summary>
///  Extension de TutoManager
/// Comment les exports/imports des settings doivent se faire...
/// </summary>
public static class TutoMgr_Extension
{
    public static void ImportDataToObj(this TutoManager _obj, PersistantData_TutoMgr _data)
    {

        // Entries are looked up by tutorial type, so each tuto class maps to one saved entry.
        _obj.m_TutoClicPosition_Back.ImportDataToObj(_data.GetItemData(typeof(TutoClicPosition_Back)));

        _obj.m_TutoClicPosition_AppleOnTree.ImportDataToObj(_data.GetItemData(typeof(TutoClicPosition_AppleOnTree)));

        _obj.m_TutoClicPosition_AppleOnFloor.ImportDataToObj(_data.GetItemData(typeof(TutoClicPosition_AppleOnFloor)));

        _obj.m_TutoClicPosition_OpenCountingPanel.ImportDataToObj(_data.GetItemData(typeof(TutoClicPosition_OpenCountingPanel)));

        _obj.m_TutoClicListPosition_Counting.ImportDataToObj(_data.GetItemData(typeof(TutoClicListPosition_Counting)));



        var l_Progress = TutoGlobal.Inst;
        l_Progress.m_HasClickGoToMap = _data.m_HasClickGoToMap;
        l_Progress.m_HasWonOneCoin = _data.m_HasWonOneCoin;
        l_Progress.m_MapVisitCounter = _data.m_MapVisitCounter;
        
    }



}
