/*
 * Replaces the hold gate with a two-digit puzzle: the player must press the digit buttons for two
 * random distinct numbers, X then Y, whose words come from the TextManager. Open initialises every
 * button in m_LBT, replaces any earlier callback, shows the root and quad, draws a new pair, logs
 * entry to analytics and queues a bounce-in animation. Each button calls Test with its value once
 * its own press animation ends. A correct pair reports a win, runs the callback and hides the
 * gate; after two presses without a match, a fresh pair is drawn.
 */
using System.Collections.Generic;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Localization;
using static TalreLin.BigNumbers.Maths.InterpolateFct;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.BigNumbers.Menus.AgeGate.Scripts
{
    public class AgeGatePopUpNum : AgeGatePopUp
    {
        [Inject]
        private TextManager textManager;

        [SerializeField]     private TextMesh           m_Tilte;
        [SerializeField]     private TextMesh           m_Content;
        [SerializeField]     private TextMesh           m_X;
        [SerializeField]     private TextMesh           m_Y;
        [SerializeField]     private GameObject         m_Root;
        [SerializeField]     private GameObject         m_Quad;
        
        [SerializeField]     private List<BT_AgeGateNum> m_LBT;
        
        /// <summary>
        /// Indexed by digit minus one to build the text keys, e.g. 3 gives "Number.Three".
        /// </summary>
        private readonly List<string> m_LName = new List<string>
        {
            "One",
            "Two",
            "Three",
            "Four",
            "Five",
            "Six",
            "Seven",
            "Eight",
            "Nine"
        };
        
        /// <summary>
        /// Presses allowed per drawn pair; once this many have been tested without a match,
        /// Randomize draws a new pair.
        /// </summary>
        private readonly int  m_NbTestsBeforeRandomize = 2;
        private int  m_NbTestsSinceRandomize = -1;
        /// <summary>
        /// Value of the previous press, or -1 right after Randomize, so the first press after a
        /// draw can never complete the pair.
        /// </summary>
        private int  m_PrecValue             = -1;
        private int  m_TestX;
        private int  m_TestY;

        private readonly ActionManager mActManager = new ActionManager();
        
        [SerializeField]     private CamOrthoSync m_CamSync;
        
        private string m_GA_CallingButton = "";
        private bool m_InitCamSyncState;

        private void Start()
        {
            AgeGatePopUp.Instance = this;
            
            mActManager.Start();
            // Captured so the intro animation can put the camera sync back to this state.
            m_InitCamSyncState = m_CamSync.enabled;
        }

        /// <summary>
        /// Builds the intro as a series: shrink the root to zero, suspend camera sync and play the
        /// sound, bounce the scale from zero to one over 0.75 seconds, then restore camera sync
        /// only after the bounce has finished.
        /// </summary>
        private ActionBase ComputeStartAction()
        {
            ActionSerie serie = new ActionSerie();

            ActionDelegate ActDel1 = new ActionDelegate();
            ActDel1.StartActionEvent += delegate
            {
                m_Root.transform.localScale = Vector3.zero;
                m_CamSync.enabled           = false;
                SoundMgr.PlaySoundOnCam("Sound/INTRO_Profil_Appear");
            };
            ActionInterpolateVec3 ActIntV = new ActionInterpolateVec3(Equations.BounceEaseOut, Vector3.zero, Vector3.one, 0.75f);
            ActIntV.m_UpdateValue += delegate { m_Root.transform.localScale = ActIntV.GetValue(); };
            ActionDelegate ActDel2 = new ActionDelegate();
            ActDel2.StartActionEvent += delegate { m_CamSync.enabled           = m_InitCamSyncState; };
            serie.AddAction(ActDel1);
            serie.AddAction(ActIntV);
            serie.AddAction(ActDel2);

            return serie;
        }
        
        public override void Open(PassThroughAction _Action, string GA_CallingButton)
        {
            foreach(var bt in m_LBT) bt.Init();
            
            // Dropping the old callback first means only _Action runs on success.
            ClearAction();
            
            m_Action            += _Action;
            m_IsOpened            = true;
            m_Root.SetActive(true);
            m_Quad.SetActive(true);
            Randomize();
            m_GA_CallingButton = GA_CallingButton;

            ProfileContextManager.Instance.m_AnalyticsMgr.EnterALevel("ParentsGate", SceneManager.GetActiveScene().name, m_GA_CallingButton);

            mActManager.Add(ComputeStartAction());
        }
        
        private void Randomize()
        {
            m_PrecValue = -1;
            
            // The list holds 1 to 9 in order, so value X sits at index X-1; removing it guarantees
            // Y differs from X. Example: X = 4 removes index 3, leaving eight values for Y.
            List<int> LVal = new List<int>{ 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            m_TestX         = LVal[Random.Range(0, LVal.Count)];
            LVal.RemoveAt(m_TestX - 1);
            m_TestY         = LVal[Random.Range(0, LVal.Count)];
            m_X.text        = textManager.Get("Number." + m_LName[m_TestX - 1]);
            m_Y.text        = textManager.Get("Number." + m_LName[m_TestY - 1]);
            m_NbTestsSinceRandomize = 0;
        }
        
        private void Update()
        {
            mActManager.Update();
        }

        public override void Reset()
        {
            m_IsOpened       = false;
            m_StartInputTime = 0.0f;
            ClearAction();
            m_Root.SetActive(false);
            m_Quad.SetActive(false);
        }

        public void Test(int _value)
        {
            // Example with X = 3 and Y = 7: pressing 3 then 7 stores 3 on the first call and
            // matches on the second. Pressing 5 then 3 fails twice, and the second call reaches
            // the limit of two and draws a new pair.
            ++m_NbTestsSinceRandomize;
            if (m_PrecValue == m_TestX
                && _value   == m_TestY)
            {
                ProfileContextManager.Instance.m_AnalyticsMgr.WinCurrentLevel();
                // The callback must run before Reset, because Reset clears it.
                InvokeAction();
                Reset();
            }
            else
            {
                m_PrecValue = _value;
                if (m_NbTestsBeforeRandomize <= m_NbTestsSinceRandomize)
                {
                    Randomize();
                }
            }
        }
    }
}
