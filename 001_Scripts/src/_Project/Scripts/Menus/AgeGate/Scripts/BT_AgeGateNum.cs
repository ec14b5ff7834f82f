/*
 * Digit button of the number gate. Releasing it plays a random reaction sound and queues a press
 * animation, and the last step of that animation passes m_Value to the gate's Test, so the answer
 * is checked only after the animation ends. The static helpers build reaction sound paths, mixing
 * numbered files with paths supplied by the audio clip provider. ManualUpdate advances the
 * button's own action manager.
 */
using System.Collections.Generic;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.App;
using static TalreLin.BigNumbers.Maths.InterpolateFct;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Menus.AgeGate.Scripts
{
    public class BT_AgeGateNum : Touchable
    {

        /// <summary>
        /// Number of numbered reaction files per index, as used by RandomFileName; the index passed
        /// in must stay within this table.
        /// </summary>
        private static readonly int[] ANumberReac = new[] { 0, 9, 4, 4, 5, 3, 5, 6, 4, 8, 6 };

        [SerializeField]     private AgeGatePopUpNum m_AgeGate;
        [SerializeField]     private int             m_Value;

        /// <summary>
        /// Called by the gate on Open: drops any unfinished press animation and restores normal
        /// scale.
        /// </summary>
        public void Init()
        {
            mActManager.Clear();
            mActManager.Start();
            transform.localScale = Vector3.one;
        }

        public override void OnTouchUp()
        {
            base.OnTouchUp();
            
            mActManager.Add(ComputeAct());
            
            SoundMgr.PlaySoundOnCam(RandomFileName(m_Value, true), 0.4f);
        }

        public static string GetReacFileName(int WhichNoom, int WhichReaction)
        {
            // Both numbers are zero-padded to two digits, e.g. (3, 1) gives "Sound/Characters/NOOM
            // 03_REAC 01".
            return "Sound/Characters/NOOM " + WhichNoom.ToString("00") + "_REAC " + WhichReaction.ToString("00");
        }
        
        public static string RandomFileName(int WhichNoom, bool _AllowName)
        {
            List<string> AllReactions = null;
            int countOfReaction;
            if(_AllowName)
            {
                AllReactions =  ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.AudioClipProvider.GetNoomsReactionsResoucePaths(WhichNoom);
                countOfReaction = ANumberReac[WhichNoom] + AllReactions.Count;
            }
            else
            {
                countOfReaction = ANumberReac[WhichNoom];
            }

            // Random.Range with ints excludes the upper bound. Example: with 4 numbered files and
            // 2 provider paths, rolls 0 to 3 map to reactions 01 to 04, and rolls 4 and 5 map to
            // the provider paths.
            int WhichReaction = Random.Range(0, countOfReaction);
            if(WhichReaction < ANumberReac[WhichNoom])
                return GetReacFileName(WhichNoom, WhichReaction+1);

            return AllReactions[WhichReaction - ANumberReac[WhichNoom]];
        }
        
        public static string RandomFileNameVoice(int WhichNoom)
        {
            List<string> AllReactions =  ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.AudioClipProvider.GetNoomsReactionsResoucePaths(WhichNoom);
            int WhichReaction = Random.Range(0, AllReactions.Count);
            return AllReactions[WhichReaction];
        }

        public override void ManualUpdate()
        {
            base.ManualUpdate();
            mActManager.Update();
        }
        
        /// <summary>
        /// Series: bring the button forward in z, bounce its scale from 1 to 2 over 0.3 seconds,
        /// ease it back to 1 over 0.15 seconds, then return z to zero and submit the value to the
        /// gate.
        /// </summary>
        private ActionBase ComputeAct()
        {
            ActionSerie ActS = new ActionSerie();
            
            ActionDelegate ActDel = new ActionDelegate();
            ActDel.StartActionEvent += delegate
            {
                Vector3 pos = transform.localPosition;
                pos.z              = -0.1f;
                transform.localPosition = pos;
            };
            
            ActionInterpolateVec ActIntV  = new ActionInterpolateVec(Equations.BounceEaseOut, Vector3.one, Vector3.one * 2, 0.3f);
            ActIntV.m_UpdateValue  += delegate {transform.localScale = ActIntV.GetValue();};
            
            ActionInterpolateVec ActIntVB = new ActionInterpolateVec(Equations.QuadEaseIn, Vector3.one * 2, Vector3.one, 0.15f);
            ActIntVB.m_UpdateValue        += delegate {transform.localScale = ActIntVB.GetValue();};
            
            ActionDelegate ActDelB = new ActionDelegate();
            ActDelB.StartActionEvent += delegate
            {
                Vector3 pos = transform.localPosition;
                pos.z              = 0.0f;
                transform.localPosition = pos;
                m_AgeGate.Test(m_Value);
            };
            
            ActS.AddAction(ActDel);
            ActS.AddAction(ActIntV);
            ActS.AddAction(ActIntVB);
            ActS.AddAction(ActDelB);
            
            return ActS;
        }
        
        private readonly ActionManager mActManager = new ActionManager();
    }
}
