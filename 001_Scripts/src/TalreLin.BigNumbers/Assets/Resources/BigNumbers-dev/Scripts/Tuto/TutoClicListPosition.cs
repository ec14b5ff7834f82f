/*
 * Tutorial that guides a press-and-move through an ordered list of scene transforms. IsLaunchable
 * first drops destroyed entries. It then needs a non-empty list, every target active in the
 * hierarchy and the base conditions. ComputeAction turns the targets into main-camera viewport
 * points and builds one action series. The series shows the hand, moves it from a fixed idle point
 * to the first target and presses. It then moves from target to target, releases and hides the
 * hand. Last, it re-arms the tuto for a repeat unless it has been understood. SetTarget adds each
 * transform only once, and CleanTarget empties the list.
 */
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Tuto.Action;
using TalreLin.BigNumbers.Utilities;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Affiche la main a une positition clickable
/// </summary>
public class TutoClicListPosition : TutoBase
{
    public List<Transform> m_TargetToClic;

    public override bool IsLaunchable()
    {
        // cleaning
        m_TargetToClic.RemoveAll(x => x == null);

        if (m_TargetToClic.Count != 0)
        {
            bool l_Activated = true;
            for (int i = 0; i < m_TargetToClic.Count; i++)
            {
                // One inactive target is enough to block the launch, whatever the others are.
                if (!m_TargetToClic[i].gameObject.activeInHierarchy)
                    l_Activated = false;
            }

            if (base.IsLaunchable())
                return l_Activated;
        }

        return false;
    }

    public void SetTarget(Transform t)
    {
        if (!m_TargetToClic.Contains(t))
            m_TargetToClic.Add(t);
    }

    public void CleanTarget()
    {
        m_TargetToClic.Clear();
    }

    public override ActionBase ComputeAction()
    {
        // Les corrdonees doivent etre en viewport position
        // HandPosition
        Vector3 l_HandPosition = new Vector3(0.3f, 0.6f, 1);
        // Index 0 is safe only because Update calls this after IsLaunchable has confirmed a
        // non-empty list.
        Vector3 l_TargetPosition = m_TargetToClic[0].position;
        Vector3 l_HandEnd = Camera.main.WorldToViewportPoint(l_TargetPosition);
        // Every point gets the same depth, so the Distance below measures only the on-screen move.
        l_HandEnd.z = 0.5f;
        Vector3 l_TargetToClicViewPort = l_HandEnd;
        m_Hand.GetComponent<GUIAnchor>().m_ViewportPosition = l_HandPosition; //Change position of hand idle
        m_Hand.GetComponent<GUIAnchor>().RefreshPos();

        // Creation de la sequence d'action
        ActionSerie l_Action = new ActionSerie();
        l_Action.AddAction(new ActionTutoAD(m_Hand, true));
        l_Action.AddAction(new ActionTutoMoveAnchor(m_Hand, l_HandPosition, l_TargetToClicViewPort, 0.5f));

        l_Action.AddAction(new ActionTutoClicDownUp(m_Hand, true));

        // Ajout de points intermédiaires pour etre au courant des trajectoire futures
        for (int i = 1; i < m_TargetToClic.Count; ++i)
        {
            float l_Duration;

            if (i < m_TargetToClic.Count)
            {
                // Each step starts where the previous one ended.
                l_HandPosition = l_TargetToClicViewPort;
                Vector3 l_PrevTargetPosition = m_TargetToClic[i].position;
                Vector3 l_PrevHandEnd = Camera.main.WorldToViewportPoint(l_PrevTargetPosition);
                l_PrevHandEnd.z = 0.5f;
                l_TargetToClicViewPort = l_PrevHandEnd;
            }

            // Duration equals the viewport distance, so every move has the same speed. For
            // example, going from (0.2, 0.5) to (0.5, 0.9) gives a distance of 0.5, so that move
            // lasts 0.5.
            l_Duration = Vector3.Distance(l_HandPosition, l_TargetToClicViewPort) * 1f;
            l_Action.AddAction(new ActionTutoMoveAnchor(m_Hand, l_HandPosition, l_TargetToClicViewPort, l_Duration));
        }

        l_Action.AddAction(new ActionWait(0.5f)); // So that we can record

        l_Action.AddAction(new ActionTutoClicDownUp(m_Hand, false));
        l_Action.AddAction(new ActionWait(0.5f));
        l_Action.AddAction(new ActionTutoAD(m_Hand, false));

        ActionDelegate l_ActionLaunchable = new ActionDelegate();
        // Runs as the last step. Clearing isLaunched and restarting the timer with m_TimeRepeat
        // lets Update build the sequence again after that delay. An understood tuto stays
        // launched.
        l_ActionLaunchable.StartActionEvent += () => {
                if(!m_PersitantData.m_IsUnderstood)
                {
                    isLaunched = false;
                    m_Timer = m_TimeRepeat;
                    m_TimeStamp = Time.time;
                }

        };
        l_Action.AddAction(l_ActionLaunchable);

        return l_Action;
    }
}
