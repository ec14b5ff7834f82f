/*
 * Drives the look and sound of one gold miner from a state value that other code sets through
 * State. Start fills any field left empty in the Inspector from named children and hides the
 * gauge. Each Update compares state with the value stored at the last change, and only when they
 * differ switches the collider, animation children, particles and gauge for the new state. While
 * digging, it then plays a dig sound at most once a second. The gauge methods pass a fill
 * percentage or a timer length straight to the AutoGauge, which this class shows only in the
 * Digging state.
 */
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Gauge;
using TalreLin.BigNumbers.Sound;
using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.BigNumbers.Core.Models.Gold
{
    public class GoldMiner : MonoBehaviour
    {
        [SerializeField]
        private SpriteAnimation idle;
        [SerializeField]
        private SpriteAnimation digging;
        [SerializeField]
        private SpriteAnimation lookingDown;
        [SerializeField]
        private Transform bubbleContainer;

        [SerializeField]
        private ParticleSystem diggingParticles;

        /// <summary>
        /// Keeps the reference that scenes and prefabs stored under the old field name gauge.
        /// </summary>
        [FormerlySerializedAs("gauge")]
        [SerializeField]
        private AutoGauge autoGauge;

        [SerializeField]
        private GoldMinerState state;

        public GoldMinerState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        public AutoGauge AutoGauge
        {
            get
            {
                return autoGauge;
            }
        }

        public Transform BubbleContainer
        {
            get
            {
                return bubbleContainer;
            }
        }
        /// <summary>
        /// State at the last switch. Because it starts as Idle, a miner already Idle on its first
        /// frame gets no switch, so its children stay as placed in the scene except for the gauge
        /// that Start hides.
        /// </summary>
        private GoldMinerState stateOld = GoldMinerState.Idle;

        public void Start()
        {
            // Inspector assignments win, otherwise the named child is looked up; Find returns null
            // for a missing child, so each of these children must exist when its field is empty.
            this.idle = this.idle ? this.idle : this.transform.Find("Idle").GetComponent<SpriteAnimation>();
            this.digging = this.digging ? this.digging : this.transform.Find("Digging").GetComponent<SpriteAnimation>();
            this.lookingDown = this.lookingDown ? this.lookingDown : this.transform.Find("LookingDown").GetComponent<SpriteAnimation>();
            this.bubbleContainer = this.bubbleContainer ? this.bubbleContainer : this.transform.Find("BubbleContainer");

            // GetComponentInChildren also searches this object itself, so the first ParticleSystem
            // found on it or below is used.
            this.diggingParticles = this.diggingParticles ? this.diggingParticles : this.GetComponentInChildren<ParticleSystem>();

            this.autoGauge = this.autoGauge ? this.autoGauge : this.GetComponentInChildren<AutoGauge>();
            this.SetActiveGauge(false);
        }

        public void Update()
        {
            if (this.state != this.stateOld)
            {
                // Runs only on frames where state differs from stateOld, so visuals are not reset
                // every frame.
                this.UpdateStateStart();
            }
            this.UpdateState();
        }

        /// <summary>
        /// Each case sets the collider, exactly one of the three animation children, the particles
        /// and the gauge. Calling it directly also syncs stateOld, so Update will not repeat it.
        /// </summary>
        public void UpdateStateStart()
        {
            switch (this.state)
            {
                case GoldMinerState.None:
                    GetComponent<Collider>().enabled = false;
                    this.idle.gameObject.SetActive(false);
                    this.digging.gameObject.SetActive(false);
                    this.lookingDown.gameObject.SetActive(false);
                    this.diggingParticles.Stop();
                    this.SetActiveGauge(false);
                    break;
                case GoldMinerState.Idle:
                    GetComponent<Collider>().enabled = true;
                    this.idle.gameObject.SetActive(true);
                    this.digging.gameObject.SetActive(false);
                    this.lookingDown.gameObject.SetActive(false);
                    this.diggingParticles.Stop();
                    this.SetActiveGauge(false);
                    break;
                case GoldMinerState.Digging:
                    GetComponent<Collider>().enabled = true;
                    this.idle.gameObject.SetActive(false);
                    this.digging.gameObject.SetActive(true);
                    this.lookingDown.gameObject.SetActive(false);
                    this.diggingParticles.Play();
                    this.SetActiveGauge(true);
                    break;
                case GoldMinerState.LookingDown:
                    GetComponent<Collider>().enabled = true;
                    this.idle.gameObject.SetActive(false);
                    this.digging.gameObject.SetActive(false);
                    this.lookingDown.gameObject.SetActive(true);
                    // The end-of-dig sound is skipped while the basket is open, like the repeating
                    // dig sound.
                    if (!BkBasket.Inst.m_IsOpen) SoundMgr.PlaySoundOnCam("Sound/MineDigEnd", 1f);
                    this.diggingParticles.Stop();
                    this.SetActiveGauge(false);
                    break;
                default:
                    break;
            }
            // Recording the handled state makes the switch a one-time event per change.
            this.stateOld = this.state;
        }
        private float lastDiggingSoundTime = 0f;
        public void UpdateState()
        {
            // Throttle: if digging starts at Time.time 5 with the stamp still 0, the sound plays
            // at once, then again from 6, 7 and so on, and never while the basket is open.
            if (this.state == GoldMinerState.Digging && Time.time - this.lastDiggingSoundTime >= 1f && !BkBasket.Inst.m_IsOpen)
            {
                SoundMgr.PlaySoundOnCam("Sound/MineDig", 0.4f);
                this.lastDiggingSoundTime = Time.time;
            }
        }

        private void SetActiveGauge(bool active)
        {
            this.autoGauge.gameObject.SetActive(active);
        }

        public void SetGaugePercentage(float percentage)
        {
            this.autoGauge.SetPercent(percentage);
        }

        public void SetGaugeTime(float nbSeconds)
        {
            this.autoGauge.SetTimer(nbSeconds);
        }
    }
}
