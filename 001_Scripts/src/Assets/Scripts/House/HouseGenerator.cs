/*
 * Drives a house generator's visuals by enabling only the child under States that is named after
 * the current HouseGeneratorState. Start resolves the gauge, the gift touchable under
 * States/WaitingForOpening and the deal cost anchor under States/WaitingForBuilding when they are
 * unassigned, then applies the state. Update reapplies it only when state differs from stateOld,
 * so callers just set State.
 */
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Core.Gauge;

using System;

using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.BigNumbers.Core.House
{
    public class HouseGenerator : MonoBehaviour
    {
        [SerializeField]
        private HouseGeneratorState state;
        [SerializeField]
        private HouseGeneratorState stateOld;

        /// <summary>
        /// FormerlySerializedAs lets Unity load values saved under the field name gauge into this
        /// field.
        /// </summary>
        [FormerlySerializedAs("gauge")]
        [SerializeField]
        private AutoGauge autoGauge;
        [SerializeField]
        private Touchable gift;

        [SerializeField]
        private Transform dealCostPosition;

        public AutoGauge AutoGauge { get { return autoGauge; } }
        public Touchable Gift { get { return gift; } }
        public Transform DealCostPosition { get { return dealCostPosition; } }

        public HouseGeneratorState State { get { return state; } set { state = value; } }

        public void Start()
        {
            autoGauge = autoGauge ? autoGauge : GetComponentInChildren<AutoGauge>();
            gift = gift ? gift : transform.Find("States/WaitingForOpening").GetComponent<Touchable>();
            dealCostPosition = dealCostPosition ? dealCostPosition : transform.Find("States/WaitingForBuilding/DealCostPosition");
            UpdateState();
        }

        public void Update()
        {
            if (state != stateOld)
            {
                UpdateState();
            }
        }

        private void UpdateState()
        {
            foreach (HouseGeneratorState state in Enum.GetValues(typeof(HouseGeneratorState)))
            {
                if (state != HouseGeneratorState.None)
                {
                    // Every enum member except None needs a child under States named exactly like
                    // it, or Find returns null and this line throws; in state None, all state
                    // children end up inactive.
                    transform.Find("States/" + state.ToString()).gameObject.SetActive(this.state == state);
                }
            }

            stateOld = state;
        }
    }
}
