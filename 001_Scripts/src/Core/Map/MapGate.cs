/*
 * Draws a tappable map gate in one of three states and forwards taps as OnClicked with the gate.
 * Start fills any unassigned references from the hierarchy and draws the initial state. Update
 * redraws whenever State differs from the last state drawn. Closing turns off the collider and
 * sprites and deactivates the object; with animationEnabled, the clouds play first and
 * deactivation waits for them to finish.
 */
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Utilities;
using System.Collections;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Map
{
    public class MapGate : MonoBehaviour
    {
        [SerializeField]
        private Touchable touchable = null;
        [SerializeField]
        private SpriteRenderer polygon = null;
        [SerializeField]
        private SpriteRenderer gate = null;
        [SerializeField]
        private GateState state;
        [SerializeField]
        private GateState stateOld;
        [SerializeField]
        private Color normal;
        [SerializeField]
        private Color shine;
        [SerializeField]
        private Levitator levitator;
        [SerializeField]
        private ParticleSystem clouds;
        public bool animationEnabled = true;

        public GateState State { get => state; set => state = value; }
        public event MapSubStageEvent OnClicked;

        public void Start() 
        {
            // Expects a child named "Polygon" when no polygon is assigned, and turns it on.
            this.polygon = this.polygon ? this.polygon : transform.Find("Polygon").GetComponentInChildren<SpriteRenderer>();
            this.polygon.gameObject.SetActive(true);
            this.touchable = this.touchable ? this.touchable : GetComponentInChildren<Touchable>();
            this.touchable.OnTouchUpEvent += OnClickedHandler;
            this.levitator = this.levitator ? this.levitator : GetComponentInChildren<Levitator>();
            this.clouds = this.clouds ? this.clouds : GetComponentInChildren<ParticleSystem>();
            this.gate = this.gate ? this.gate : transform.GetComponent<SpriteRenderer>();
            UpdateState();
        }

        public void Update() 
        {
            if (this.state != this.stateOld)
            {
                UpdateState();
            }
        }

        public void OnEnabled()
        {
            UpdateState();
        }

        private void UpdateState()
        {
            // Shine tints the polygon and enables the levitator; Normal and Closed use the normal
            // color with the levitator off.
            this.polygon.color = this.state == GateState.Shine ? this.shine : this.normal;
            this.levitator.enabled = this.state == GateState.Shine;
            if (this.state == GateState.Closed)
            {
                if (this.animationEnabled)
                {
                    StartCoroutine(CloseAnimation());
                }
                else
                {
                    Close();
                }
            }
            else
            {
                // Any state other than Closed restores the collider, full alpha and both
                // renderers.
                this.GetComponentInChildren<CapsuleCollider>().enabled = true;
                Color color = this.gate.color;
                color.a = 1f;
                this.gate.color = color;
                this.gate.enabled = true;
                this.polygon.enabled = true;
            }
            // Recorded right after the coroutine starts, so Update does not start the close again
            // on the next frame.
            this.stateOld = this.state;
        }

        private void Close()
        {
            this.GetComponentInChildren<CapsuleCollider>().enabled = false;
            this.gate.enabled = false;
            this.polygon.enabled = false;
            this.gameObject.SetActive(false);
        }

        private IEnumerator CloseAnimation()
        {
            this.GetComponentInChildren<CapsuleCollider>().enabled = false;
            this.clouds.Play();
            // After 0.2 s the sprites are hidden while the clouds play; WaitWhile checks each
            // frame and deactivates the gate once the clouds stop.
            yield return new WaitForSeconds(0.2f);
            this.gate.enabled = false;
            this.polygon.enabled = false;
            yield return new WaitWhile(() => this.clouds.isPlaying);
            this.gameObject.SetActive(false);
        }

        private void OnClickedHandler(Touchable touchable)
        {
            // Raises OnClicked only when something has subscribed.
            if(OnClicked != null)
            {
                OnClicked(this);
            }
        }

        public enum GateState
        {
            Normal,
            Shine,
            Closed
        }

        public delegate void MapSubStageEvent(MapGate gate);
    }
}
