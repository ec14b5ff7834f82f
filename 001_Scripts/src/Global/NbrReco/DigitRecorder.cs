/*
 * Records mouse strokes inside an optional screen rectangle, draws them with OnGUI, and reports
 * them one second after the last input. Update appends points and calls ResetTimer on each press,
 * drag frame and release. ResetTimer restarts a one-second coroutine; if that coroutine finishes,
 * it stops recording and raises EndDrawEvent with the strokes, the per-stroke drawing times and
 * the gaps between strokes. Reset must be called before recording can start again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.UI;

public class DigitRecorder : MonoBehaviour
{
    public delegate void EndDrawingEventType(List<List<Vector2>> _LLP, List<long> _timeDrawingStrokeInTicks, List<long> _timeBetweenStrokeInTicks, Text _displayText);
    public event EndDrawingEventType EndDrawEvent;
    
    private bool m_isWritting   = false;
    private bool m_firstStrokeDone = false;
    private List<List<Vector2>> m_LLPUnsaved;
    private List<long> m_LTimeBetweenStrokeInTicks;
    private List<long> m_LTimeDrawingStrokeInTicks;

    private Coroutine EndWriteMode;
    private Stopwatch m_timerUp;
    private Stopwatch m_timerDown;

    public float minDistUp          = 5;
    public float minDistContinuous  = 20;
    private Color m_color;

    public RectTransform areaToWrite;
    public Text displayText;

    private void Awake() 
    {
        m_LLPUnsaved = new List<List<Vector2>>();
        m_LTimeBetweenStrokeInTicks = new List<long>();
        m_LTimeDrawingStrokeInTicks = new List<long>();
        m_isWritting = false;
        m_firstStrokeDone = false;
        m_timerUp = new Stopwatch();
        m_timerDown = new Stopwatch();

        // The inverse of the background colour keeps the strokes visible, for example white
        // strokes on a black background.
        Color bkC = Camera.main.backgroundColor;
        m_color = new Color(1-bkC.r, 1-bkC.g, 1-bkC.b, 1);
    }
    public void Reset()             
    {
        m_LLPUnsaved.Clear();
        m_LTimeBetweenStrokeInTicks.Clear();
        m_LTimeDrawingStrokeInTicks.Clear();

        m_timerUp.Reset();
        m_timerDown.Reset();

        m_isWritting = true;
        m_firstStrokeDone = false;
        displayText.text = "";
    }
    private void Update()
    {
        if ( m_isWritting )
        {
            Vector2 curMousePos = Input.mousePosition;
            if (areaToWrite != null) 
            {
                // Input outside the area is dropped, including a release there, so the stroke ends
                // at its last point inside the area.
                if (!RectTransformUtility.RectangleContainsScreenPoint(areaToWrite, curMousePos)) 
                {
                    return;
                }
            }
               

            // ResetTimer(true) runs before m_firstStrokeDone is set, so the first stroke records
            // no gap.
            if (Input.GetButtonDown("Fire1"))
            {
                m_LLPUnsaved.Add(new List<Vector2>());
                m_LLPUnsaved[m_LLPUnsaved.Count - 1].Add(curMousePos);

                ResetTimer(true);
                m_firstStrokeDone = true;
            }
            
            // GetButton is also true on the press frame; there the first point is compared with
            // itself and is not added twice.
            if( Input.GetButton("Fire1"))
            {
                if (m_LLPUnsaved.Count > 0)
                {
                    var LP = m_LLPUnsaved[m_LLPUnsaved.Count - 1];
                    Vector2 lastPos = LP[LP.Count - 1];
                    if ( Vector2.Distance(curMousePos, lastPos) > minDistContinuous)
                    {
                        m_LLPUnsaved[m_LLPUnsaved.Count - 1].Add(curMousePos);
                    }
                }
                ResetTimer(false);
            }

            if (Input.GetButtonUp("Fire1"))
            {
                if (m_LLPUnsaved.Count > 0)
                {
                    var LP = m_LLPUnsaved[m_LLPUnsaved.Count-1];
                    if (LP.Count > 0)
                    {
                        Vector2 lastPos = LP[LP.Count - 1];
                        if (Vector2.Distance(curMousePos, lastPos) > minDistUp)
                        {
                            m_LLPUnsaved[m_LLPUnsaved.Count - 1].Add(curMousePos);
                        }
                    }
                }
                ResetTimer(false);
            }
        }
    }
    /// <summary>
    /// Stopping the pending coroutine cancels the end of drawing. On a new stroke, the stopwatches
    /// first give up the previous stroke's timings.
    /// </summary>
    void ResetTimer(bool newStroke)
    {
        if (EndWriteMode != null)
        {
            StopCoroutine(EndWriteMode);

            m_timerUp.Stop();
            if (newStroke &&  m_firstStrokeDone )
            {
                
                m_LTimeBetweenStrokeInTicks.Add(m_timerUp.ElapsedTicks);
                // m_timerUp has run since the last release, which gives the gap, and m_timerDown
                // has run since the previous stroke began. Example: a 0.4 s stroke followed by a
                // 0.3 s pause gives a gap of 0.3 and a drawing time of 0.7 − 0.3 = 0.4.
                m_LTimeDrawingStrokeInTicks.Add(m_timerDown.ElapsedTicks - m_timerUp.ElapsedTicks);
                m_timerDown.Reset();
            }
            m_timerUp.Reset();
        }
        EndWriteMode = StartCoroutine(CallEndDrawEventIn(1));
    }

    IEnumerator CallEndDrawEventIn(float time)
    {
        if (!m_timerDown.IsRunning)
            m_timerDown.Start();

        m_timerUp.Start();

        yield return new WaitForSeconds(time);

        m_timerDown.Stop();
        m_isWritting = false;

        // This is the total m_timerDown time less the one-second wait, taken as time × 10,000,000
        // ticks; 1.4 s elapsed leaves 0.4 s for the last stroke.
        m_LTimeDrawingStrokeInTicks.Add(m_timerDown.ElapsedTicks - (long)(10000000f * time));
        
        // The subscriber receives these same lists, so the next Reset clears them.
        EndDrawEvent(m_LLPUnsaved, m_LTimeDrawingStrokeInTicks, m_LTimeBetweenStrokeInTicks, displayText);
    }

    public List<List<Vector2>> LLP
    {
        get 
        {
            return m_LLPUnsaved;
        }
    }

    private void OnGUI()
    {
        for(int idLP = 0; idLP < m_LLPUnsaved.Count; idLP++)
            { 
            for (int idP = 0; idP < m_LLPUnsaved[idLP].Count-1; idP++)
            {
                Vector2 begPnt = m_LLPUnsaved[idLP][idP];
                Vector2 endPnt = m_LLPUnsaved[idLP][idP + 1];
                // Input.mousePosition counts y upward from the bottom, while GUI drawing counts it
                // downward from the top.
                begPnt.y = Screen.height - begPnt.y;
                endPnt.y = Screen.height - endPnt.y;
                NbrRecoGUIDraw.DrawLine(begPnt, endPnt, 5, m_color);
            }
        }
    }
}
