/*
 * Drives the tracing of one letter shape in stages. First a tutor animation lays particle trail
 * markers along the letter's strokes. Then, in finger tracing, touches must pass the letter's
 * spline points in order. A short explosion closes the drawing. ManualUpdate advances the current
 * State each frame, while the touch callbacks pass positions to OnDragFinger, which moves the
 * finger head along the spline and starts the explosion at the last point. SetLetter must come
 * before StartTutor or StartPreTutor, which read the letter it stores.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Tuto.Action;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Sound;

public class NbrDrawMgr : Touchable
{
    /// <summary>
    /// Marks the first Tutor frame: UpdateTutor takes the stroke start time from it and
    /// ManualUpdate starts finger tracing on it. The Finger and Explosion branches set it back to
    /// true, so a later StartTutor begins with a fresh start time.
    /// </summary>
    private bool m_boolFirstFrame = true;

    /// <summary>
    /// Trail marker objects laid by the tutor animation, in order; GetLPnt reads their positions
    /// for the hand demonstration.
    /// </summary>
    private List<GameObject> m_LGOTutorTrail = new List<GameObject>();
    /// <summary>
    /// Trail markers laid each time the finger passes a spline point.
    /// </summary>
    private List<GameObject> m_LGOFingerTrail = new List<GameObject>();


    /// <summary>
    /// Fraction of the pixel threshold by which a touch may lie behind a target point, measured
    /// along the direction from the previous point, and still count as reaching it.
    /// </summary>
    private const float percentageOfBackwardInAnisoDist = 0.33f;
    /// <summary>
    /// Scales how fast the tutor moves through a stroke; the point index is time × points in stroke
    /// × this × stroke count, so larger values finish strokes sooner.
    /// </summary>
    public float m_Tutor_Speed = 1f;

    // Finger
    private float m_DistToFingerInWorld = 0.225f;

    /// <summary>
    /// Pixel threshold for hitting a spline point, as a fraction of screen height: at 1080 pixels
    /// high, 0.05 gives 54 pixels.
    /// </summary>
    private float m_DistToFingerInScreenPercent = 0.05f;

    [SerializeField]
    private GameObject GOTutorTrail;
    [SerializeField]
    private GameObject GOTutorHead;

    [SerializeField]
    private GameObject GOSubTutorHead;

    [SerializeField]
    private GameObject GOFingerTrail;
    [SerializeField]
    private GameObject GOFingerHead;

    [SerializeField]
    private GameObject GOExplosion;

    [SerializeField]
    private GameObject GODirectory;

    [SerializeField]
    private GameObject m_HandTuto;

    [SerializeField]
    private GameObject m_BackGround;

    /// <summary>
    /// Looping pen sound started on drag; OnStationnary and OnTouchUp destroy its object. A
    /// destroyed Unity object compares equal to null, so OnDrag can start a new loop afterwards.
    /// </summary>
    private AudioSource m_SoundPen = null;

    /// <summary>
    /// Runs the action series queued by StartExplosion; it is updated at the end of each
    /// ManualUpdate.
    /// </summary>
    private ActionManager mActManager = new ActionManager();

    private NbrDrawLetter m_CurrentLetter;
    /// <summary>
    /// Timestamp shared by the stages: set by StartTutor, StartFinger and StartExplosion, and read
    /// by ManualUpdate to end the explosion after 0.5 seconds.
    /// </summary>
    private float m_TimeStart = -1f;


    private Color m_Color = Color.red;


    // Tutor
    private bool m_AnimTutorIsFinished;

    /// <summary>
    /// Index of the stroke the tutor is drawing; when it reaches the letter's stroke count the
    /// tutor ends.
    /// </summary>
    private int m_Tutor_CurrentStroke;
    /// <summary>
    /// Time at which the current stroke, or the pause before it, began.
    /// </summary>
    private float m_Tutor_TimeStartStroke;
    /// <summary>
    /// True during the 0.1-second pause between two strokes.
    /// </summary>
    private bool m_Tutor_BetweenStroke;


    // Finger
    private int m_Finger_CurrentPoint = -1;


    /// <summary>
    /// Result of the last OnDragFinger call; false means the last spline point was reached.
    /// </summary>
    private bool m_DoFinger;

    /// <summary>
    /// Previous touch position; OnDragFinger tests the segment from it to the new touch, so a fast
    /// swipe can still hit points lying between two events.
    /// </summary>
    private Vector3 m_LastMousePos;

    public enum State
    {
        Empty,
        PreTutor,
        Tutor,
        Finger,
        Explosion,
    }

    /// <summary>
    /// int.MaxValue is the sentinel for no value to speak; StartExplosion calls the speech player
    /// only for other values.
    /// </summary>
    private int m_ValueToPronounce = int.MaxValue;

    State m_State;

    private bool m_IsComplete;

    public void SetFingerDistance(float _DistToFinger)
    {
        m_DistToFingerInWorld = _DistToFinger;
    }

    public State GetState()
    {
        return m_State;
    }

    /// <summary>
    /// Returns the world positions of the tutor trail markers in the order they were laid, as a new
    /// list on each call; the tutorial hand moves along them.
    /// </summary>
    public List<Vector3> GetLPnt()
    {
        List<Vector3> LPntSpline = new List<Vector3>();
        for (int i = 0; i < m_LGOTutorTrail.Count; i++)
        {
            LPntSpline.Add(m_LGOTutorTrail[i].transform.position);
        }
        return LPntSpline;
    }

    public bool IsComplete()
    {
        return m_IsComplete;
    }

    /// <summary>
    /// Hides the head and trail templates so only instantiated copies show, and starts the action
    /// manager before ManualUpdate updates it.
    /// </summary>
    private void Start()
    {
        mActManager.Start();
        ShowParticleTutor( false );
        GOTutorHead.SetActive( false );
        GOTutorTrail.SetActive( false );

        ShowParticleFinger( false );
        GOFingerHead.SetActive( false );
        GOFingerTrail.SetActive( false );

        ShowParticleExplosion( false );

        GameObject go = Instantiate( GOFingerTrail );
        go.transform.parent = GODirectory.transform;
        go.SetActive( false );

        GameObject go2 = Instantiate( GOTutorTrail );
        go2.transform.parent = GODirectory.transform;
        go2.SetActive( false );
    }

    /// <summary>
    /// Advances the current stage once per call. In PreTutor nothing moves, so the tutor setup
    /// stays frozen. In Tutor the tutor animation and finger tracing run together: the first Tutor
    /// frame hides the tutor head and starts finger tracing, and when the last stroke ends EndTutor
    /// switches to Finger. The Explosion stage ends 0.5 seconds after it started and sets
    /// IsComplete.
    /// </summary>
    public override void ManualUpdate()
    {
        base.ManualUpdate();
        if ( m_State == State.PreTutor )
        {
        }
        else if ( m_State == State.Tutor )
        {
            // Captured before UpdateTutor, which clears the flag on its first call, so the
            // first-frame setup below still runs in this frame.
            bool bool1frame = m_boolFirstFrame;
            if ( !UpdateTutor() )
            {
                EndTutor();
            }

            if ( bool1frame )
            {
                GOTutorHead.SetActive( false );
                StartFinger();
            }
            UpdateFinger();
        }
        else if ( m_State == State.Finger )
        {
            UpdateFinger();
            m_boolFirstFrame = true;
        }
        else if ( m_State == State.Explosion )
        {
            if ( Time.time > m_TimeStart + 0.5f )
            {
                m_IsComplete = true;
                EndExplosion();
            }
            m_boolFirstFrame = true;
        }
        mActManager.Update();

    }

    /// <summary>
    /// Only Finger and Tutor accept touches; the down position seeds m_LastMousePos, so the first
    /// test starts at the touch itself rather than at an older position.
    /// </summary>
    public override void OnTouchDown()
    {
        base.OnTouchDown();
        if ( m_State == State.Finger || m_State == State.Tutor )
        {
            m_LastMousePos = GetMyTouchPosition();
            OnEvtFinger();
        }
    }

    public override void OnDrag()
    {
        base.OnDrag();
        if ( m_State == State.Finger || m_State == State.Tutor )
        {
            // The loop starts only while the touch manager reports Drag and no loop is playing, so
            // sounds are not stacked.
            if ( TouchableManager.Instance.CurrentState == TouchableManager.TouchState.Drag && m_SoundPen == null )
            {
                m_SoundPen = SoundMgr.PlaySoundOnCam( "Sound/INGAME_Loop_finger", 1, true, 0f );
            }

            OnEvtFinger();
        }
    }

    public override void OnStationnary()
    {
        base.OnStationnary();
        if ( TouchableManager.Instance.CurrentState == TouchableManager.TouchState.Stationnary )
        {
            if ( m_SoundPen != null )
            {
                Destroy( m_SoundPen.gameObject );
            }
        }
    }

    public override void OnTouchUp()
    {
        base.OnTouchUp();
        if ( m_SoundPen != null )
        {
            Destroy( m_SoundPen.gameObject );
        }

        // Lifting the finger within four points of the end also finishes: with 40 spline points,
        // any index from 36 on starts the explosion.
        if ( m_State == State.Finger && m_Finger_CurrentPoint >= m_CurrentLetter.GetNbSplinePnt() - 4 )
        {
            StartExplosion();
        }
    }

    /// <summary>
    /// Passes the current touch to OnDragFinger and stores it as the start of the next segment; the
    /// explosion starts as soon as OnDragFinger reports the last point reached.
    /// </summary>
    private void OnEvtFinger()
    {
        Vector3 posInWorld = GetMyTouchPosition();

        m_DoFinger = OnDragFinger( posInWorld );

        m_LastMousePos = posInWorld;

        if ( m_DoFinger == false )
        {
            StartExplosion();
        }
    }

    /// <summary>
    /// Stores the letter before SetColor, which tints its strokes through it. _valueToPronounce
    /// defaults to the int.MaxValue sentinel, meaning nothing is spoken. IsComplete is cleared for
    /// the new drawing.
    /// </summary>
    public void SetLetter(NbrDrawLetter _Letter, Color _col , int _valueToPronounce = int.MaxValue, float _tutorSize = 0f, float _fingerSize = 0f)
    {
        m_CurrentLetter = _Letter;
        m_ValueToPronounce = _valueToPronounce;        
        SetColor(_col,_tutorSize,_fingerSize);
        m_IsComplete = false;
    }

    /// <summary>
    /// Sets startColor on the five particle templates; trail copies instantiated from them
    /// afterwards carry the same settings.
    /// </summary>
    private void SetColor(Color _col, float _tutorSize, float _fingerSize)
    {
        m_Color = _col;
        GOFingerHead.GetComponent<ParticleSystem>().startColor = m_Color;
        GOTutorHead.GetComponent<ParticleSystem>().startColor = m_Color;
        GOSubTutorHead.GetComponent<ParticleSystem>().startColor = m_Color;
        GOTutorTrail.GetComponent<ParticleSystem>().startColor = m_Color;
        GOFingerTrail.GetComponent<ParticleSystem>().startColor = m_Color;
        m_CurrentLetter.SetAllStrokeColor( _col );
        m_CurrentLetter.SetAllTutorColor( _col );
    }

    private void ShowParticleTutor(bool _B)
    {
    }

    /// <summary>
    /// Clears the tutor head's live particles and destroys every tutor trail marker.
    /// </summary>
    private void ClearParticleTutor()
    {
        GOTutorHead.GetComponent<ParticleSystem>().Clear();
        for ( int i = 0; i < m_LGOTutorTrail.Count; ++i )
        {
            Destroy( m_LGOTutorTrail[i] );
        }
        m_LGOTutorTrail.Clear();
    }

    /// <summary>
    /// Instantiates an active copy of the tutor trail template under GODirectory at the given local
    /// position and records it for clearing and for GetLPnt.
    /// </summary>
    private void AddParticleTutorTrail( Vector3 _Where, Color _col )
    {
        GameObject go = Instantiate( GOTutorTrail );
        go.transform.SetParent( GODirectory.transform );
        go.transform.localPosition = _Where;
        go.SetActive( true );
        m_LGOTutorTrail.Add( go );
    }

    private void ShowParticleFinger(bool _B)
    {
    }

    private void ClearParticleFinger()
    {
        GOFingerHead.GetComponent<ParticleSystem>().Clear();
        for ( int i = 0; i < m_LGOFingerTrail.Count; ++i )
        {
            Destroy( m_LGOFingerTrail[i] );
        }
        m_LGOFingerTrail.Clear();
    }

    private void AddParticleFingerTrail( Vector3 _Where, Color _Col )
    {
        GameObject go = Instantiate( GOFingerTrail );
        go.transform.SetParent( GODirectory.transform );
        go.transform.localPosition = _Where;
        go.SetActive( true );
        m_LGOFingerTrail.Add( go );
    }

    private void ShowParticleExplosion(bool _B)
    {
        if ( GOExplosion != null )
        {
            GOExplosion.SetActive( _B );
        }
    }

    /// <summary>
    /// Turns a 2D letter point into a 3D local position with z = -1; trail markers and heads are
    /// then moved 2 further, to z = -3.
    /// </summary>
    private Vector3 SetZ( Vector2 _P)
    {
        Vector3 ret = _P;
        ret.z = -1;
        return ret;
    }

    // ================================ PRE TUTOR ==================================

    public void StartPreTutor()
    {
        // Runs the full tutor setup, then overrides the state so ManualUpdate leaves everything
        // still until the state changes.
        StartTutor();
        m_State = State.PreTutor;
    }

    // ================================ TUTOR ==================================


    public void StartTutor()
    {
        // Set the animation

        Color col = Color.white;

        // The tutor head starts on the letter's first tutor point.
        GOTutorHead.transform.localPosition = SetZ(m_CurrentLetter.GetFirstTutorPnt( ref col ));
        GOTutorHead.SetActive( true );

        Vector3 w = SetZ(m_CurrentLetter.GetFirstSplinePnt( ref col ));
        AddParticleTutorTrail( w , col );
        m_State = State.Tutor;
        m_AnimTutorIsFinished = false;
        m_TimeStart = Time.time;

        ShowParticleTutor( false );
        ClearParticleTutor();
        ShowParticleFinger( false );
        ClearParticleFinger();

        // Restarts from the first stroke with no pause pending.
        m_Tutor_CurrentStroke = 0;
        m_Tutor_BetweenStroke = false;

        ShowParticleExplosion( false );

        // The hand demonstration is optional; the added component reads this manager's state to
        // decide when to show the hand.
        if ( m_HandTuto != null )
        {
            NbrDrawTutoHand component = gameObject.AddComponent<NbrDrawTutoHand>();
            component.m_DrawMgr = this;
            component.m_Hand = m_HandTuto;
        }
    }

    /// <summary>
    /// Restricts value to [min, max]; used to keep computed point indices inside a stroke.
    /// </summary>
    int Clamp(int value, int min, int max)
    {
        if ( value < min )
        {
            return min;
        }
        else if ( value > max )
        {
            return max;
        }
        return value;
    }

    /// <summary>
    /// Advances the tutor along one stroke for the elapsed time TimeInStroke, where
    /// LastTimeInStroke is the time reached on the previous call. A point index is time × points ×
    /// m_Tutor_Speed × stroke count, rounded and clamped, so with 3 strokes at speed 1 a stroke is
    /// crossed in about a third of a second. Returns false once the tutor index reaches the
    /// stroke's last tutor point, which makes UpdateTutor move to the next stroke.
    /// </summary>
    private bool UpdateTutor_Stroke(int NumInLStroke, float TimeInStroke, float LastTimeInStroke)
    {

        float TimeSinceLastUpdate = TimeInStroke - LastTimeInStroke;
        // When more than 0.05 seconds passed since the last call, intermediate times are sampled
        // so trail markers follow the spline instead of only the frame's end point: for a
        // 0.12-second gap, nbCalcul is 2 and ToAdd 0.04, giving samples at +0.04 and +0.08.
        if ( TimeSinceLastUpdate > 0.05f )
        {
            int nbCalcul = Mathf.FloorToInt( TimeSinceLastUpdate / 0.05f );
            float TimeInTraining = LastTimeInStroke;
            float ToAdd = (TimeSinceLastUpdate) / (nbCalcul + 1);
            for ( int i = 0; i < nbCalcul; ++i )
            {
                TimeInTraining += ToAdd;
                int nbPntSplineInStroke = m_CurrentLetter.GetNbSplinePntInStroke( NumInLStroke );

                int CurrentPointInStroke = Mathf.RoundToInt( TimeInTraining * nbPntSplineInStroke * m_Tutor_Speed * m_CurrentLetter.GetNbStroke() );
                int LastPointInStroke = Mathf.RoundToInt( LastTimeInStroke * nbPntSplineInStroke * m_Tutor_Speed * m_CurrentLetter.GetNbStroke() );

                CurrentPointInStroke = Clamp(CurrentPointInStroke, 0 , nbPntSplineInStroke-1);
                LastPointInStroke = Clamp(LastPointInStroke, 0 , nbPntSplineInStroke-1);


                if ( CurrentPointInStroke != LastPointInStroke )
                {
                    Vector3 PntA = m_CurrentLetter.GetSplinePntInStroke( NumInLStroke, CurrentPointInStroke );
                    Vector3 PntB = m_CurrentLetter.GetSplinePntInStroke( NumInLStroke, LastPointInStroke );

                    // A marker is added only once the head has moved at least the letter's
                    // LengthBetweenPointsTutor from the last marked time, which spaces markers by
                    // distance rather than by frame.
                    if ( Vector2.Distance( PntA, PntB ) >= m_CurrentLetter.LengthBetweenPointsTutor )
                    {

                        GOTutorHead.transform.localPosition = SetZ( PntA );
                        Vector3 PntPos = SetZ(m_CurrentLetter.GetSplinePntInStroke( NumInLStroke, CurrentPointInStroke ));
                        Color col = m_CurrentLetter.GetStrokeColor( NumInLStroke );
                        PntPos.z -= 2;
                        AddParticleTutorTrail( PntPos, col );
                        GOTutorHead.GetComponent<ParticleSystem>().startColor = col;
                        GOSubTutorHead.GetComponent<ParticleSystem>().startColor = col;

                        // Only a placed marker moves the reference time forward, so short steps
                        // add up until they reach that spacing.
                        LastTimeInStroke = TimeInTraining;

                    }
                }
            }
        }

        // The same time-to-index mapping on the tutor points drives the visible head and adds a
        // marker each time its index changes.
        int nbTutorPntInStroke = m_CurrentLetter.GetNbTutorPntInStroke( NumInLStroke );

        int CurPntInst = Mathf.RoundToInt(TimeInStroke * nbTutorPntInStroke * m_Tutor_Speed * m_CurrentLetter.GetNbStroke());
        int LstCurPntInSt = Mathf.RoundToInt(LastTimeInStroke * nbTutorPntInStroke * m_Tutor_Speed * m_CurrentLetter.GetNbStroke());
                              
        CurPntInst = Clamp(CurPntInst, 0, nbTutorPntInStroke - 1);
        LstCurPntInSt = Clamp(LstCurPntInSt, 0 , nbTutorPntInStroke - 1);
        if ( CurPntInst != LstCurPntInSt )
        {
            Vector2 PntA = m_CurrentLetter.GetSplinePntInStroke( NumInLStroke, CurPntInst );
            Vector2 PntB = m_CurrentLetter.GetSplinePntInStroke(NumInLStroke, LstCurPntInSt);


            Vector3 NewPosition = SetZ(m_CurrentLetter.GetTutorPntInStroke( NumInLStroke, CurPntInst ));

            GOTutorHead.transform.localPosition = NewPosition;

            Color col = m_CurrentLetter.GetTutorColor( NumInLStroke );

            NewPosition.z -= 2;
            AddParticleTutorTrail( NewPosition, col );
        }

        // Clamping keeps the index at most nbTutorPntInStroke - 1, so this becomes false exactly
        // when the stroke's last tutor point is reached.
        return CurPntInst < nbTutorPntInStroke - 1;
    }

    /// <summary>
    /// Stroke time reached on the previous UpdateTutor call, passed on as LastTimeInStroke;
    /// EndTutor resets it to 0.
    /// </summary>
    private float m_LastDT;
    /// <summary>
    /// Runs one tutor frame: it either waits out the 0.1-second pause between strokes or advances
    /// the current stroke, moving to the next when it finishes. Returns false after the last
    /// stroke, so ManualUpdate calls EndTutor.
    /// </summary>
    private bool UpdateTutor()
    {
        if ( m_boolFirstFrame )
        {
            m_Tutor_TimeStartStroke = Time.time;
            m_boolFirstFrame = false;
        }


        float Timer = Time.time - m_Tutor_TimeStartStroke;

        // After a stroke ends the timer restarts for the pause, and restarts again when the next
        // stroke begins, so each stroke's time counts from zero.
        if ( m_Tutor_BetweenStroke )
        {
            if ( Timer > 0.1f )
            {
                m_Tutor_TimeStartStroke = Time.time;
                m_Tutor_BetweenStroke = false;
            }
        }
        else if ( UpdateTutor_Stroke( m_Tutor_CurrentStroke, Timer, m_LastDT ) == false )
        {
            ShowParticleTutor( false );

            m_Tutor_CurrentStroke++;
            if ( m_Tutor_CurrentStroke >= m_CurrentLetter.GetNbStroke() )
            {
                return false;
            }
            m_Tutor_TimeStartStroke = Time.time;
            m_Tutor_BetweenStroke = true;
        }
        else if ( Time.time > m_Tutor_TimeStartStroke + 0.05f )
        {
            ShowParticleTutor( true );
        }

        m_LastDT = Timer;
        return true;
    }

    /// <summary>
    /// Marks the tutor done and switches to Finger; finger tracing already started on the first
    /// Tutor frame, so only the state changes.
    /// </summary>
    private void EndTutor()
    {
        m_AnimTutorIsFinished = true;
        ShowParticleTutor( false );
        m_LastDT = 0;
        m_State = State.Finger;
    }

    public bool IsAnimTutorFinished()
    {
        return m_AnimTutorIsFinished;
    }

    // ================================ FINGER ==================================

    public void StartFinger()
    {
        // Puts the finger head on the first spline point, lays its first trail marker and makes
        // point 0 the target; from here on the head sits on the point the touch must reach next.
        Color col = Color.black;
        Vector2 P = m_CurrentLetter.GetFirstSplinePnt(ref col);
        GOFingerHead.transform.localPosition = new Vector3(P.x,P.y,-3);
        GOFingerHead.SetActive( true );
        AddParticleFingerTrail( SetZ(P), col );

        m_Finger_CurrentPoint = 0;
        m_TimeStart = Time.time;
        ComputeFingerHeadOrientation( m_Finger_CurrentPoint, P ,ref col);
    }

    /// <summary>
    /// Skips the frame in which StartFinger set m_TimeStart.
    /// </summary>
    private void UpdateFinger()
    {
        if ( Time.time - m_TimeStart == 0 )
        {
            return;
        }
        ShowParticleFinger( true );
    }

    /// <summary>
    /// Returns the distance from pt to segment p1–p2 and the closest point on it. t is the
    /// projection of pt onto the segment, clamped to its ends: for pt (1,1), p1 (0,0), p2 (2,0), t
    /// is 0.5, closest is (1,0) and the distance is 1. A zero-length segment is treated as the
    /// point p1.
    /// </summary>
    float FindDistanceToSegment2D(Vector2 pt, Vector2 p1, Vector2 p2, out Vector2 closest)
    {
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;
        if ( (dx == 0) && (dy == 0) )
        {
            // It's a point not a line segment.
            closest = p1;
            return Vector2.Distance( pt, p1 );
        }

        // Calculate the t that minimizes the distance.
        float t = ((pt.x - p1.x) * dx + (pt.y - p1.y) * dy) / (dx * dx + dy * dy);

        // See if this represents one of the segment's
        // end points or a point in the middle.
        if ( t < 0 )
        {
            closest = p1;

        }
        else if ( t > 1 )
        {
            closest = p2;
        }
        else
        {
            closest = new Vector2( p1.x + t * dx, p1.y + t * dy );
        }

        return Vector2.Distance( pt, closest );
    }

    /// <summary>
    /// Tests the segment the touch swept since the last event against the target spline point,
    /// projected to the screen, and advances through as many points as that segment reaches.
    /// Returns false when the last spline point is reached, true otherwise.
    /// </summary>
    private bool OnDragFinger(Vector3 _Where)
    {
        bool bool2doWhile = true;




        Vector3 lastMousePos = m_LastMousePos;
        Vector3 curMousePos = _Where;

        while ( bool2doWhile )
        {
            bool2doWhile = false;




            Color col = Color.black;

            var GOPos = SetZ(m_CurrentLetter.GetSplinePnt( m_Finger_CurrentPoint, ref col ));
            // The spline point is in this object's local space, so it goes to world and then to
            // screen pixels; its z is then replaced by the touch's z, so only x and y are
            // compared.
            var PosGOTransform = base.transform.TransformPoint(GOPos);
            var posGOToScreen = Camera.main.WorldToScreenPoint( PosGOTransform );

            curMousePos.z = lastMousePos.z;

            // Hit radius in pixels, proportional to screen height so it scales with resolution.
            float threshHoldPix = m_DistToFingerInScreenPercent * Screen.height;
            posGOToScreen.z = lastMousePos.z;

            bool testPnt;
            // Point 0 has no previous point to give a direction, so a plain point-to-segment
            // distance decides.
            if ( m_Finger_CurrentPoint == 0 )
            {
                testPnt = MathUtil.DistPntSegment( (Vector2)posGOToScreen, (Vector2)lastMousePos, (Vector2)curMousePos ) < threshHoldPix;
            }
            else
            {
                Vector2 closestPnt;
                Vector2 to2dPoint = new Vector2(posGOToScreen.x,posGOToScreen.y);
                if ( FindDistanceToSegment2D( to2dPoint, new Vector2( lastMousePos.x, lastMousePos.y ), new Vector2( curMousePos.x, curMousePos.y ), out closestPnt ) < threshHoldPix )
                {
                    // For later points, the offset from the target to the closest point on the
                    // touch segment is projected onto the direction from the previous spline point
                    // to this one. A negative value means the touch is behind the target. It is
                    // accepted from -0.33 × threshold up to the threshold, so with a 54-pixel
                    // threshold the projection must lie in [-17.82, 54).
                    Vector2 vecTestBackward = (closestPnt - to2dPoint) ;
                    Vector3 previousPntToScreen = Camera.main.WorldToScreenPoint( base.transform.TransformPoint( SetZ( m_CurrentLetter.GetSplinePnt( m_Finger_CurrentPoint-1, ref col ) ) ) );
                    Vector2 previousPointOfThisTargetPoint = ((to2dPoint - new Vector2( previousPntToScreen.x, previousPntToScreen.y ))).normalized;
                    float dotMagnitudeOfTargetToClosestandTargetToPreviousTarget = Vector2.Dot(vecTestBackward, previousPointOfThisTargetPoint);
                    testPnt = (-percentageOfBackwardInAnisoDist * threshHoldPix) <= dotMagnitudeOfTargetToClosestandTargetToPreviousTarget && dotMagnitudeOfTargetToClosestandTargetToPreviousTarget < threshHoldPix;
                    // The next loop pass tests only the part of the touch segment from this
                    // closest point on, so one swipe can pass several points in order.
                    lastMousePos = closestPnt;
                }
                else
                {
                    testPnt = false;
                }
            }
            if ( testPnt )
            {

                // The index is clamped to the last spline point.
                m_Finger_CurrentPoint++;
                if ( m_Finger_CurrentPoint >= m_CurrentLetter.GetNbSplinePnt() )
                {
                    m_Finger_CurrentPoint = m_CurrentLetter.GetNbSplinePnt() - 1;
                }

                // The head moves onto the new target, turned toward the next point, and a trail
                // marker is laid there.
                Vector2 P = m_CurrentLetter.GetSplinePnt( m_Finger_CurrentPoint, ref col );
                Vector3 P2 = SetZ(P);
                P2.z -= 2;
                GOFingerHead.transform.localPosition = P2;


                ComputeFingerHeadOrientation( m_Finger_CurrentPoint, P,ref col );
                AddParticleFingerTrail( P2, col );

                // Reaching the last point ends tracing; the caller then starts the explosion.
                if ( m_Finger_CurrentPoint >= m_CurrentLetter.GetNbSplinePnt() - 1 )
                {
                    return false;
                }


                // Loops to test the next point against the rest of the same touch segment.
                bool2doWhile = true;


            }
        }
        return true;
    }

    /// <summary>
    /// Rotates the finger head so its local up axis points from the current point toward the next
    /// distinct spline point, trying index + 2 when index + 1 coincides. If that point is farther
    /// than twice the gap between spline points 0 and 1, the old rotation stays. The angle is
    /// atan2(-x, y) in degrees: direction (1, 0) gives -90°, which turns up (0, 1) to (1, 0) about
    /// the z axis.
    /// </summary>
    private void ComputeFingerHeadOrientation(int _finger_CurrentPoint, Vector2 _currentPnt, ref Color _colPnt )
    {
        Vector2 direction = m_CurrentLetter.GetSplinePnt( _finger_CurrentPoint + 1, ref _colPnt );
        if ( direction == _currentPnt )
        {
            direction = m_CurrentLetter.GetSplinePnt(_finger_CurrentPoint+2, ref _colPnt);
        }

        float dis = Vector2.Distance(_currentPnt, direction);

        float LD = 2 * Vector2.Distance(m_CurrentLetter.GetSplinePnt(0, ref _colPnt), m_CurrentLetter.GetSplinePnt(1, ref _colPnt));
        if ( dis > LD )
        {
            return;
        }

        Vector2 D0D1 = (direction - _currentPnt).normalized;
        float f = Mathf.Atan2( -D0D1.x, D0D1.y ) * 180 / Mathf.PI;
        GOFingerHead.transform.rotation = Quaternion.AngleAxis( f, Vector3.forward );
    }

    /// <summary>
    /// True once drawing has ended, during the explosion or after it.
    /// </summary>
    public bool PlayerHasFinishedDrawing()
    {
        return m_State == State.Explosion || m_State == State.Empty;
    }
    // ================================ EXPLOSION ==================================
    private void StartExplosion()
    {
        // Enters Explosion and hides the finger head. With an explosion template, a tinted copy is
        // spawned at GODirectory's origin and left to TimedAutodestroy, and ManualUpdate completes
        // the stage after 0.5 seconds; without one, the stage ends and completes at once.
        m_TimeStart = Time.time;
        m_State = State.Explosion;
        GOFingerHead.SetActive( false );

        bool canDoExplosion = GOExplosion != null;
        if ( canDoExplosion )
        {
            GameObject go = Instantiate( GOExplosion );
            go.transform.parent = GODirectory.transform;
            go.transform.localPosition = SetZ(Vector2.zero);

            var ParticleSystem = go.GetComponent<ParticleSystem>();
            ParticleSystem.startColor = m_Color;

            go.SetActive( true );
            go.GetComponent<TimedAutodestroy>().enabled = true;
        }
        else
        {
            EndExplosion();
            m_IsComplete = true;
        }

        // Queued actions run in order: speak the value unless it is the int.MaxValue sentinel,
        // wait 0.15 seconds when there is an explosion, then hide the tutor head and destroy every
        // trail marker.
        var serie = new ActionSerie();

        var VOP = new ActionDelegate();
        VOP.StartActionEvent += delegate
        {
            if ( m_ValueToPronounce != int.MaxValue )
            {
                ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumber( m_ValueToPronounce );
            }
        };
        serie.AddAction( VOP );

        if ( canDoExplosion )
        {
            serie.AddAction( new ActionWait( 0.15f ) );
        }

        serie.AddAction( ComputEndAction() );

        mActManager.Add( serie );
    }

    /// <summary>
    /// Leaves the drawing in Empty, which PlayerHasFinishedDrawing also counts as finished.
    /// </summary>
    private void EndExplosion()
    {
        ShowParticleExplosion( false );
        m_TimeStart = Time.time;
        m_State = State.Empty;
    }

    /// <summary>
    /// Builds the action that, when it starts, hides the tutor head and destroys the tutor and
    /// finger trail objects.
    /// </summary>
    private ActionBase ComputEndAction()
    {
        var ActionHideFinger = new ActionDelegate();

        ActionHideFinger.StartActionEvent += delegate
        {
            GOTutorHead.SetActive( false );

            for ( int i = 0; i < m_LGOTutorTrail.Count; ++i )
            {
                Destroy( m_LGOTutorTrail[i] );
            }
            for ( int i = 0; i < m_LGOFingerTrail.Count; ++i )
            {
                Destroy( m_LGOFingerTrail[i] );
            }
        };

        return ActionHideFinger;
    }
}
