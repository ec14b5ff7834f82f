/*
 * Drives a mole's animator and speech bubble from a HouseMoleState. Start resolves unassigned
 * references by fixed child paths under Container. Update calls UpdateStateStart once whenever
 * state differs from stateOld, then calls UpdateState every frame. While the state is Open or
 * declared after it, a timer reset on each state change shows the bubble container after 1.5 s.
 * States at or before Closed hide the bubble, and entering Open or OpenPresent hides the auto
 * gauge. OnEnable reapplies the state when the object is reactivated after Start has found the
 * animator.
 */
using TalreLin.BigNumbers.Core.Gauge;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Utilities;


using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.BigNumbers.Core.House
{
    [RequireComponent(typeof(Touchable))]
    public class HouseMole : MonoBehaviour
    {
        [SerializeField]
        private HouseMoleState state;
        [SerializeField]
        private HouseMoleState stateOld;

        [SerializeField]
        private Transform arm;
        [SerializeField]
        private Transform bubbleContainer;

        [FormerlySerializedAs("gauge")]
        [SerializeField]
        private AutoGauge autoGauge;

        [SerializeField]
        private Transform dealCostPosition;

        [SerializeField]
        private GameObject present;

        private float elapsed;

        private Animator animator;

        /// <summary>
        /// Set to true by PushPresent; this class only writes it.
        /// </summary>
        public bool pushPresent;

        bool initialized = false;

        public Transform DealCostPosition { get { return dealCostPosition; } }
        public GameObject Present { get { return present; } }
        public Transform BubbleContainer { get { return bubbleContainer; } }
        public HouseMoleState State { get { return state; } set { state = value; } }
        public AutoGauge AutoGauge { get { return autoGauge; } }

        public void Start()
        {
            animator = GetComponentInChildren<Animator>();

            bubbleContainer = bubbleContainer ? bubbleContainer : transform.Find("Container/BubbleContainer");
            arm = arm ? arm : transform.Find("Container/Mole/Hands");
            // This lookup and the present's dereference the Find result, so Container/Gauge and
            // Container/Mole/Hands/Present must exist when nothing is assigned.
            autoGauge = autoGauge ? autoGauge : transform.Find("Container/Gauge").GetComponent<AutoGauge>();
            dealCostPosition = dealCostPosition ? dealCostPosition : transform.Find("Container/DealCostPosition");
            present = present ? present : transform.Find("Container/Mole/Hands/Present").gameObject;
        }

        public void Update()
        {
            if (state != stateOld)
            {
                UpdateStateStart();
            }

            UpdateState();
        }

        private void UpdateState()
        {
            // Depends on enum order: every member declared at or after Open counts as open.
            if (state >= HouseMoleState.Open)
            {
                elapsed += Time.deltaTime;
                if (elapsed > 1.5f && !IsBubbleContainerActive())
                {
                    ActivateBubbleContainer();
                }
            }
        }

        private void UpdateStateStart()
        {
            elapsed = 0;

            animator.SetBool("Closed", state <= HouseMoleState.Closed);
            // Because stateOld still holds the previous state here, Present stays true on the
            // change out of OpenPresent, and the next change clears it.
            animator.SetBool("Present", state == HouseMoleState.OpenPresent || stateOld == HouseMoleState.OpenPresent);
            
            // Must follow the Present check above, which reads the previous state.
            stateOld = state;

            if (state <= HouseMoleState.Closed)
            {
                DeactivateBubbleContainer();
            }

            if (state == HouseMoleState.Open || state == HouseMoleState.OpenPresent)
            {
                autoGauge.gameObject.SetActive(false);
            }
        }

        private bool IsBubbleContainerActive()
        {
            // A missing container reads as inactive.
            if (!bubbleContainer)
            {
                return false;
            }
            return bubbleContainer.gameObject.activeInHierarchy;
        }

        private void ActivateBubbleContainer()
        {
            bubbleContainer.gameObject.SetActive(true);
        }

        private void DeactivateBubbleContainer()
        {
            bubbleContainer.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            // On re-enable, an open mole shows its bubble at once instead of waiting 1.5 s.
            if (state >= HouseMoleState.Open)
            {
                bubbleContainer.gameObject.SetActive(true);
            }

            // animator is null until Start runs, and Unity calls OnEnable before Start, so the
            // first enable skips this.
            if(animator)
            {
                UpdateStateStart();
            }
        }

        public void PushPresent()
        {
            pushPresent = true;
        }
    }
}
