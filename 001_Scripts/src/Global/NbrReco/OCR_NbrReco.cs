/*
 * Turns finished drawings from child DigitRecorders into digit guesses. Awake subscribes to every
 * child's end-of-drawing event and collects their Reset methods, so ResetAllWritter, run at Start,
 * rearms them all at once. Each finished drawing is recognised and shown on the recorder's text as
 * the digit or X. It is optionally passed on with its bounding box and saved under the persistent
 * data path.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TalreLin.BigNumbers.Sound;

public class OCR_NbrReco : MonoBehaviour 
{
    public delegate void OnFoundEventType(NbrRecoOneModel _MatchingRecoModel, Rect _ContainingBox);
    public event OnFoundEventType OnFoundEvent;
    private delegate void ResetEventType();
    private event ResetEventType ResetEvent;
    public bool m_UseMorphing   = false;

    NbrRecoMgr m_Reco           = null;
    public bool m_SaveOnline    = true;

	// Use this for initialization
	void Awake () 
    {
        m_Reco = new NbrRecoMgr();

        // Every direct child must carry a DigitRecorder; for a child without one, GetComponent
        // returns null and the subscription throws.
        foreach (Transform child in transform)
        {
            var recorder = child.GetComponent<DigitRecorder>();
            recorder.EndDrawEvent += LanchRecognitionAndSaveResult;
            ResetEvent += recorder.Reset;
        }
	}
    void Start()
    {
        ResetAllWritter();
    }
    public void ResetAllWritter()
    {
        if (ResetEvent != null)
            ResetEvent();
    }

    void LanchRecognitionAndSaveResult(List<List<Vector2>> _LLP, List<long> _LTimeDrawingStrokeInTicks, List<long> _LTimeBetweenStrokeInTicks, Text _displayText)
    {
        Rect bb = new Rect();
        // The box is taken before Recognition, which hands the strokes by ref to a
        // resize-and-center step.
        if (m_UseMorphing && OnFoundEvent != null)
            bb = LLPntUtil.GetBoundingBox(_LLP);

        NbrRecoOneModel model;
        int recognized = Recognition(_LLP, out model);
        if(_displayText != null)
            _displayText.text   = recognized < 0 ? "X" : recognized.ToString();

        if (m_UseMorphing && OnFoundEvent != null)
        {
            OnFoundEvent(model, bb);
        }
        // Only -2 means no strokes, so unrecognised drawings (-1) are saved too.
        if (m_SaveOnline
            && recognized > -2)
        {
            SavePoint(_LLP, recognized, _LTimeDrawingStrokeInTicks, _LTimeBetweenStrokeInTicks);
        }
    }

    public int Recognition(List<List<Vector2>> _LLP, out NbrRecoOneModel _Model)
    {
        // The result is -2 for empty input, -1 when no letter is found, and otherwise the matched
        // letter's number.
        if (_LLP.Count == 0)
        {
            _Model = null;
            return -2;
        }
        
        LLPntUtil.ResizeAndCenterLLP(ref _LLP, NbrRecoLetterBk.k_Size);
        m_Reco.AnalyseLLPnt(_LLP, 0, 1.0f, 3 );
        int num = m_Reco.m_LetterFound ? NbrRecoLetterBk.Inst.m_LLetter[m_Reco.m_NumLetterFound].GetNum() : -1;
        _Model = m_Reco.m_MaxHypo;
        return num;
    }

    public void SavePoint(List<List<Vector2>> LLP, int recognized, List<long> timeDrawingStrokeInTicks, List<long> timeBetweenStrokeInTicks)
    {
        NbrRecoFile nrf = new NbrRecoFile();
        NbrRecoFile.Info info = new NbrRecoFile.Info(true);
        info.m_LLPnt = LLP;
        // The target is set to the found value with readability 1, so each sample is labelled with
        // the recogniser's own result.
        info.m_NameLetterFound      = recognized.ToString();
        info.m_NameLetterTarget     = recognized.ToString();
        info.m_ReadabilityTarget    = 1;
        info.m_TimeDrawingStrokeInTicks = timeDrawingStrokeInTicks;
        info.m_TimeBetweenStrokeInTicks = timeBetweenStrokeInTicks;
        nrf.SaveInfo(Application.persistentDataPath + "/AcquiredWithDigitRecorder", info, true);
    }
}
