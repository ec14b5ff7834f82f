/*
 * Shows a hand that demonstrates the tracing along the tutor trail while the player hesitates.
 * Update polls the NbrDrawMgr state. During Tutor the idle timer is held. During Finger, an
 * untouched screen for long enough starts a demonstration, and any touch replaces a running one
 * with a single ActionTutoAD on the hand. On the first Explosion frame the hand gets the same
 * action, followed by removal of this component. The manager adds this component and sets m_Hand
 * and m_DrawMgr before Start runs.
 */
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Tuto.Action;
using TalreLin.BigNumbers.Utilities;
using System.Collections.Generic;
using UnityEngine;

public class NbrDrawTutoHand : MonoBehaviour
{

    /// <summary>
    /// Idle seconds before a demonstration: 2 the first time, then redrawn in [4, 7) each time one
    /// starts.
    /// </summary>
    private float m_Timer = 2f;
    public GameObject m_Hand;
    public NbrDrawMgr m_DrawMgr;
    float m_TimeStamp;
    /// <summary>
    /// Guards the explosion branch so its series is queued once.
    /// </summary>
    private bool m_ExplosionStarted;
    ActionManager mActManager = new ActionManager();

    private void Start()
    {
        m_TimeStamp = Time.time;
        mActManager.Start();
    }


    private void Update()
    {

        mActManager.Update();
        if ( m_DrawMgr.GetState() == NbrDrawMgr.State.Tutor )
        {
            m_TimeStamp = Time.time;
            return;
        }




        if ( m_DrawMgr.GetState() == NbrDrawMgr.State.Finger )
        {

            if ( mActManager.GetNbAction() > 0 )
            {
                // A touch during a demonstration clears it and restarts the idle timer.
                if ( TouchableManager.Instance.CurrentState != TouchableManager.TouchState.None )
                {
                    mActManager.Clear();

                    var serieClic = new ActionSerie();
                    serieClic.AddAction( new ActionTutoAD( m_Hand, false ) );
                    mActManager.Add( serieClic );
                    m_TimeStamp = Time.time;
                }
            }
            else
            {

                if ( TouchableManager.Instance.CurrentState != TouchableManager.TouchState.None )
                {
                    m_TimeStamp = Time.time;
                }




                if ( Time.time - m_TimeStamp > m_Timer )
                {

                    m_Timer = 4 + UnityEngine.Random.Range( 0f, 3f );
                    StartTuto();
                }
            }
        }
        else if ( m_DrawMgr.GetState() == NbrDrawMgr.State.Explosion && !m_ExplosionStarted )
        {
            m_ExplosionStarted = true;
            mActManager.Clear();

            var serieClic = new ActionSerie();
            serieClic.AddAction( new ActionTutoAD( m_Hand, false ) );

            var ActionCallFunc = new ActionDelegate();
            ActionCallFunc.StartActionEvent += delegate
            {
                Destroy( this );
            };
            serieClic.AddAction( ActionCallFunc );
            mActManager.Add( serieClic );
        }
    }

    /// <summary>
    /// Needs at least one tutor trail point, since it reads the first; the hand is placed there
    /// with z lowered by 1.1.
    /// </summary>
    public void StartTuto()
    {
        List<Vector3> LPnt = m_DrawMgr.GetLPnt();
        Vector3 SPnt = LPnt[0];
        SPnt.z -= 1.1f;
        m_Hand.transform.position = SPnt;
        ActionBase serie = ComputeAction_LL();
        mActManager.Add( serie );
    }

    private ActionBase ComputeAction_LL()
    {
        var serie = new ActionSerie();
        List<Vector3> LPnt = m_DrawMgr.GetLPnt();



        serie.AddAction( new ActionTutoAD( m_Hand, true ) );
        serie.AddAction( new ActionTutoClicDownUp( m_Hand, true ) );
        serie.AddAction( new ActionWait( 0.3f ) );

        // Points are taken in pairs (0,1), (2,3) and so on, each move lasting 0.5 seconds; with 5
        // points the moves are 0→1 and 2→3, and point 4 is not used.
        for ( int i = 0; i < LPnt.Count - 1; i += 2 )
        {

            Vector3 PntA = LPnt[i];
            Vector3 PntB = LPnt[i + 1];
            PntA.z = PntB.z = LPnt[i].z - 1.1f;

            serie.AddAction( new ActionTutoMove( m_Hand, PntA, PntB, 0.5f ) );
        }

        serie.AddAction( new ActionTutoClicDownUp( m_Hand, false ) );
        serie.AddAction( new ActionTutoAD( m_Hand, false ) );

        // Restarts the idle timer when the demonstration ends, so the next one waits a full
        // m_Timer.
        var ActionCallFunc = new ActionDelegate();
        ActionCallFunc.StartActionEvent += delegate
        {
            m_TimeStamp = Time.time;
        };
        serie.AddAction( ActionCallFunc );

        return serie;
    }
}
