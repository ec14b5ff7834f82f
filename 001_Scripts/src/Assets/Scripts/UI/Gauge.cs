/*
 * Touchable gauge that, when tapped, plays its feedback animation and speaks its displayed number.
 * Fisher gauges disable their collider and this component and hide the text in Start. OnTouchUp
 * skips feedback while the last spoken number is still playing, but always fires the touch-up
 * event.
 */
using TalreLin.BigNumbers.App;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.BigNumbers.Core.Gauge
{
    public class Gauge : TalreLin.BigNumbers.Utilities.Touchable
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private TextMesh text;

        public bool IsFisher = true;

        private static int lastNbID;

        void Start()
        {
            if (IsFisher)
            {
                // The chained assignment disables both the collider and this component.
                GetComponent<Collider>().enabled = enabled = false;
                text.gameObject.SetActive(false);
            }
        }

        public override void OnTouchUp()
        {
            bool isSpamClick = ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.IsPlayingSentence(lastNbID);
            if (!isSpamClick)
            {
                if (animator != null)
                {
                    animator.SetTrigger("DoFeedback");
                }
                if (text != null)
                {

                    // The text must parse as an int or int.Parse throws; lastNbID is static and
                    // shared by all gauges, so taps on any gauge are skipped while another gauge's
                    // number plays.
                    lastNbID = App.ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumber(int.Parse(text.text), VALROVIA.NumberSentenceToSpeech.Option.BASE);

                }
            }
            // In these modes a tap also sets the debug time acceleration flag.
            if (ScTreasure.Inst.IsModeEditorOrVALROVIA())
            {
                ScTreasure.Inst.m_TimeSpanAccelerationDebug = true;
            }
            FireTouchUpEvent();
        }
    }
}
