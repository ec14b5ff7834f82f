/*
 * Holds a static reference to itself and a registry of tutorials. Each TutoBase adds itself
 * through Register from its own Start. A duplicate add or an unknown removal only logs a warning
 * and leaves the list unchanged. Start also caches the five click tutorials found among the child
 * objects, so other code can reach them directly, such as the save import and the AppleOnFloor
 * check.
 */
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutoManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Start, while TutoBase.Start reads it, so a tutorial can register only if
    /// its Start runs after this one.
    /// </summary>
    static public TutoManager Instance;

    public List<TutoBase> tutos;

    public GameObject m_Hand;


    public TutoClicPosition_Back m_TutoClicPosition_Back;
    public TutoClicPosition_AppleOnTree m_TutoClicPosition_AppleOnTree;
    public TutoClicPosition_AppleOnFloor m_TutoClicPosition_AppleOnFloor;
    public TutoClicPosition_OpenCountingPanel m_TutoClicPosition_OpenCountingPanel;
    public TutoClicListPosition_Counting m_TutoClicListPosition_Counting;




    public void Register(TutoBase tutoBase)
    {
        if (tutos.Contains(tutoBase) == false)
            tutos.Add(tutoBase);
        else
            Debug.LogWarning("TutoBase '" + tutoBase.name + "' already registered");
    }

    public void Unregister(TutoBase tutoBase)
    {
        if (tutos.Contains(tutoBase) == true)
            tutos.Remove(tutoBase);
        else
            Debug.LogWarning("TutoBase '" + tutoBase.name + "' not registered");
    }

    public T GetTuto<T>() where T : TutoBase
    {
        // Compares exact runtime types, so GetTuto<TutoClicPosition>() never returns a
        // TutoClicPosition_Back. The result is null when nothing matches.
        return (T)tutos.Find(t => t.GetType() == typeof(T));
    }


    //---- Methods -------------------------------------------------------------

    private void Start()
    {
        Instance = this;

        // menu ---------------------------------------------------------------
        // Set for easing access
        m_TutoClicPosition_Back = GetComponentInChildren<TutoClicPosition_Back>();


        // BigNumbers ---------------------------------------------------------
        // Set for easing access
        m_TutoClicPosition_AppleOnTree = GetComponentInChildren<TutoClicPosition_AppleOnTree>();
        m_TutoClicPosition_AppleOnFloor = GetComponentInChildren<TutoClicPosition_AppleOnFloor>();
        m_TutoClicPosition_OpenCountingPanel = GetComponentInChildren<TutoClicPosition_OpenCountingPanel>();
        m_TutoClicListPosition_Counting = GetComponentInChildren<TutoClicListPosition_Counting>();

    }

    /// <summary>
    /// Restarts each cached tuto's wait with m_TimeRepeat and marks now as the last click. The hand
    /// then also waits for the 8-second idle check in TutoBase.Update.
    /// </summary>
    public void ResetAllTuto()
    {
        m_TutoClicPosition_Back.ResetLastClicTime();
        m_TutoClicPosition_AppleOnTree.ResetLastClicTime();
        m_TutoClicPosition_AppleOnFloor.ResetLastClicTime();
        m_TutoClicPosition_OpenCountingPanel.ResetLastClicTime();
        m_TutoClicListPosition_Counting.ResetLastClicTime();
    }






}
