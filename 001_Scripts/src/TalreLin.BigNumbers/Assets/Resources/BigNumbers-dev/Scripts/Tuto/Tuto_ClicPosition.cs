/*
 * Tutorial that points the hand at a single scene transform, plus four variants that narrow when
 * it may launch. ComputeAction builds one action series. It shows the hand, moves it from a fixed
 * viewport point to the target, then attaches a GUIAnchorForceFollowTransform pointing at the
 * target. It plays two press-release cycles with half-second waits and hides the hand. Last, it
 * removes that component and re-arms the repeat unless the tuto is understood. The Back variant
 * also needs the ButGoToMap under its target to have a non-zero scale. AppleOnFloor waits until
 * the AppleOnTree tuto is understood. OpenCountingPanel needs a visible counter with at least
 * three unknown items.
 */
using TalreLin.BigNumbers.Core.UI;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Tuto.Action;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Profiles;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.UI.Views.Market;
using TalreLin.BigNumbers.Core.UI.Views.Basket;
using TalreLin.BigNumbers.Core.ParentalControl;

using TalreLin.BigNumbers.Core.UI.Views.Market.Panels;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.UI.Views.Map;
using TalreLin.BigNumbers.Core.UI.Common.Diamond;



/// <summary>
/// Affiche la main a une positition clickable dans la scene
/// </summary>
public class TutoClicPosition : TutoBase
{
    public Transform m_TargetToClic;

    public override bool IsLaunchable()
    {
        // The target must exist and be active in the hierarchy, on top of the base conditions (not
        // understood, not already launched).
        if (base.IsLaunchable() && m_TargetToClic != null && m_TargetToClic.gameObject.activeInHierarchy)
            return true;
        return false;
    }

    public void SetTarget(Transform t)
    {
        // Only the first target is kept. Later calls are ignored while one is set, so the field
        // must be cleared before a new target can be given.
        if (m_TargetToClic == null)
            m_TargetToClic = t;
    }

    public override ActionBase ComputeAction()
    {
        // Les corrdonees doivent etre en viewport position
        // HandPosition

        Vector3 l_HandPosition = new Vector3(0.3f, 0.6f, 1);

        // Position is read once when the series is built, so the move ends where the target was at
        // that moment.
        Vector3 l_TargetPosition = m_TargetToClic.position;
        Vector3 l_HandEnd = Camera.main.WorldToViewportPoint(l_TargetPosition);
        l_HandEnd.z = 0.5f;
        Vector3 l_TargetToClicViewPort = l_HandEnd;
        m_Hand.GetComponent<GUIAnchor>().m_ViewportPosition = l_HandPosition; //Change position of hand idle
        m_Hand.GetComponent<GUIAnchor>().RefreshPos();


        ActionSerie l_Action = new ActionSerie();
        l_Action.AddAction(new ActionTutoAD(m_Hand, true));
        l_Action.AddAction(new ActionTutoMoveAnchor(m_Hand, l_HandPosition, l_TargetToClicViewPort, 0.5f));

        ActionDelegate l_StartBounce = new ActionDelegate();
        // The component is added only when the series reaches this step, after the hand has
        // arrived on the target.
        l_StartBounce.StartActionEvent += () => {
            m_Hand.AddComponent<GUIAnchorForceFollowTransform>().m_ToFollow = m_TargetToClic.gameObject;
        };
        l_Action.AddAction(l_StartBounce);

        l_Action.AddAction(new ActionTutoClicDownUp(m_Hand, true));
        l_Action.AddAction(new ActionWait(0.5f)); // So that we can record


        l_Action.AddAction(new ActionTutoClicDownUp(m_Hand, false));

        l_Action.AddAction(new ActionWait(0.5f)); // So that we can record
        l_Action.AddAction(new ActionTutoClicDownUp(m_Hand, true));
        l_Action.AddAction(new ActionWait(0.5f)); // So that we can record

        l_Action.AddAction(new ActionTutoClicDownUp(m_Hand, false));
        l_Action.AddAction(new ActionTutoAD(m_Hand, false));

        ActionDelegate l_StopBounce = new ActionDelegate();
        l_StopBounce.StartActionEvent += () => {
            // Removes the component added by l_StartBounce. A later run adds a fresh one.
            GameObject.Destroy(m_Hand.GetComponent<GUIAnchorForceFollowTransform>());

            // Clearing isLaunched and restarting the timer with m_TimeRepeat lets Update replay
            // the sequence after that delay.
            if (!m_PersitantData.m_IsUnderstood)
            {
                isLaunched = false;
                m_Timer = m_TimeRepeat;
                m_TimeStamp = Time.time;
            }

        };
        l_Action.AddAction(l_StopBounce);

        return l_Action;
    }
}

public class TutoClicPosition_Back : TutoClicPosition
{
    public override bool IsLaunchable()
    {
        // Unity compares Vector3 approximately, so a scale within a tiny margin of zero also
        // counts as hidden and blocks the launch.
        if (base.IsLaunchable() && m_TargetToClic != null && m_TargetToClic.GetComponentInChildren<ButGoToMap>().transform.localScale != Vector3.zero)
            return true;
        return false;
    }
}

public class TutoClicPosition_AppleOnTree : TutoClicPosition
{
    public virtual bool IsLaunchable()
    {
        return base.IsLaunchable();
    }
}

public class TutoClicPosition_AppleOnFloor : TutoClicPosition
{
    public override bool IsLaunchable()
    {
        // Reads the AppleOnTree tuto cached on the manager, so that tuto must be found among the
        // manager's children.
        return (base.IsLaunchable() && TutoManager.Instance.m_TutoClicPosition_AppleOnTree.GetUnderstood());
    }
}


public class TutoClicPosition_OpenCountingPanel : TutoClicPosition
{
    public override bool IsLaunchable()
    {
        // With 2 unknown items the hand stays hidden. With 3 or more, and the counter visible, it
        // may show.
        if (    base.IsLaunchable() 
             && m_TargetToClic != null 
             && m_TargetToClic.GetComponent<BkCounter>().m_IsVisible 
             && m_TargetToClic.GetComponent<BkCounter>().GetTotalUnknown() >= 3
            )
            return true;
        return false;
    }
}
