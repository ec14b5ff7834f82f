/*
 * Drives one map region between Closed and Open from the state field. Update polls state against
 * stateOld, so assigning it, directly or through a gate click, takes effect next frame. Closed
 * hides the stage object and bubble container, disables the collider and shows the gate. Open
 * reverses this, closes the gate and fades or snaps the sprites visible. Update also copies each
 * backend shop's opened state onto its map shop every frame, and the UpdateState coroutine lets
 * callers open a region and wait for the fade.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Map {
    public class MapSubStage : MonoBehaviour {
        public enum MapSubStageState { Closed, Open }

        [SerializeField] public MapSubStageState state;
        [SerializeField] private MapSubStageState stateOld;
        [SerializeField] private MapGate gate;
        [SerializeField] private Transform bubbleContainer;
        [SerializeField] private MarketBubbleManager.IconEnum bubbleIcon;
        [SerializeField] private ScTreasure.StageChoice stageChoice;
        [SerializeField] private Model model;
        [SerializeField] private GameObject stage;
        [SerializeField] private List<MapShop> shops;
        [SerializeField] private SpriteRenderer background;
        [SerializeField] private SpriteRenderer foreground;
        /// <summary>
        /// Used when Update applies a state change: true fades the region in, false shows it at
        /// once.
        /// </summary>
        public bool animationsEnabled = false;

        /// <summary>
        /// True while AppearAnimation runs; IsAnimating and OnEnable read it.
        /// </summary>
        private bool appearing;

        public ScTreasure.StageChoice StageChoice => stageChoice;

        public MarketBubbleManager.IconEnum BubbleIcon => bubbleIcon;

        public Model Model => model;

        public Transform BubbleContainer => bubbleContainer;

        public List<MapShop> Shops => shops;

        public MapSubStageState State {
            get => state;
            set => state = value;
        }

        public MapGate Gate => gate;

        public virtual void Start() {
            // Each reference falls back to a child lookup when unassigned. A missing
            // Stage/Background or Stage/Foreground child leaves that renderer null.
            gate = gate ? gate : GetComponentInChildren<MapGate>(true);
            shops = shops.Count > 0 ? shops : GetComponentsInChildren<MapShop>(true).ToList();
            bubbleContainer = bubbleContainer? bubbleContainer : transform.Find("BubbleContainer");
            background = background ? background :
                transform.Find("Stage/Background") ?
                    transform.Find("Stage/Background").GetComponent<SpriteRenderer>() : null;
            foreground = foreground ? foreground :
                transform.Find("Stage/Foreground") ?
                    transform.Find("Stage/Foreground").GetComponent<SpriteRenderer>() : null;
                    
            if (gate) {
                gate.OnClicked += OnDoorClicked;
            }

            // stateOld is set to the other value, so the first Update applies the serialized state
            // to the scene.
            stateOld = state != MapSubStageState.Open ? MapSubStageState.Open : MapSubStageState.Closed;
        }

        public void OnEnable() {
            // Deactivating the object stops its coroutines, which can cut a fade off with
            // appearing still true. Here the stage sprites are made opaque and the flag cleared,
            // so waits on IsAnimating end.
            if (appearing) {
                var renderers = transform.Find("Stage").GetComponentsInChildren<SpriteRenderer>().ToList();
                var renderersParent = GetComponentsInChildren<SpriteRenderer>().ToList();

                foreach (var renderer in renderers) {
                    var color = renderer.color;
                    color.a = 1;
                    renderer.color = color;
                }

                appearing = false;
            }
        }

        public virtual void Update() {
            if (state != stateOld) {
                UpdateState(animationsEnabled);
            }

            // Each map shop shows Open only when its backend logic state is Opened; shops with no
            // backend entry are left as they are.
            foreach (MapShop shop in shops) {
                MarketShop backendShop = MarketShopManager.Instance.GetShop(shop.Dealer);
                if (backendShop) {
                    shop.UpdateState(backendShop.m_Logic.m_State == GeneratorBase.State.Opened
                        ? MapShop.ShopState.Open
                        : MapShop.ShopState.Closed);
                }
            }
        }

        public void UpdateState(bool animate) {
            UpdateState(state, animate);
        }

        public void UpdateState(MapSubStageState state, bool animate) {
            this.state = state;

            switch (state) {
                case MapSubStageState.Closed:
                    stage.SetActive(false);
                    GetComponent<Collider>().enabled = false;
                    if (gate) {
                        gate.gameObject.SetActive(true);
                        gate.State = MapGate.GateState.Normal;
                    }

                    if (bubbleContainer) {
                        bubbleContainer.gameObject.SetActive(false);
                    }
                    break;

                case MapSubStageState.Open:
                    stage.SetActive(true);
                    GetComponent<Collider>().enabled = true;

                    // The fade and snap paths run only when a gate is present.
                    if (gate) {
                        if (animate) {
                            gate.animationEnabled = true;
                            gate.State = MapGate.GateState.Closed;
                            StartCoroutine(AppearAnimation());
                        } else {
                            gate.animationEnabled = false;
                            gate.State = MapGate.GateState.Closed;
                            Appear();
                        }
                    }

                    if (bubbleContainer) {
                        bubbleContainer.gameObject.SetActive(true);
                    }
                    break;
            }

            stateOld = state;
        }

        public IEnumerator UpdateState(MapSubStageState state) {
            UpdateState(state, true);
            // Waits until appearing clears; no wait happens when no fade was started.
            yield return new WaitWhile(IsAnimating);
        }

        private bool IsAnimating() {
            return appearing;
        }

        public MapShop GetShop(MarketDeal.Dealer type) {
            return shops.Find(s => s.Dealer == type);
        }

        public virtual void OnEnterMap() { }

        public void Appear() {
            foreach (var renderer in GetComponentsInChildren<SpriteRenderer>()) {
                var color = renderer.color;
                color.a = 1;
                renderer.color = color;
            }
        }

        public IEnumerator AppearAnimation() {
            // All child sprites start transparent, then the Stage child's sprites fade from 0 to 1
            // over 2 s, reaching alpha 0.25 after 0.5 s.
            appearing = true;
            float origin = 0;
            float target = 1;
            float elapsed = 0;
            float duration = 2f;
            float coefficient = 0;

            foreach (var renderer in GetComponentsInChildren<SpriteRenderer>()) {
                var color = renderer.color;
                color.a = origin;
                renderer.color = color;
            }

            var renderers = transform.Find("Stage").GetComponentsInChildren<SpriteRenderer>().ToList();

            while (elapsed < duration) {
                elapsed += Time.deltaTime;
                coefficient = elapsed / duration;
                var value = Mathf.Lerp(origin, target, coefficient);

                foreach (var renderer in renderers) {
                    var color = renderer.color;
                    color.a = value;
                    renderer.color = color;
                }

                yield return null;
            }

            appearing = false;
        }

        private void OnDoorClicked(MapGate door) {
            // With IsModeEditorOrVALROVIA true, a click on a Normal gate makes it shine, and a
            // click in any other gate state opens the region through state. Otherwise clicks do
            // nothing.
            if (door.State == MapGate.GateState.Normal && ScTreasure.Inst.IsModeEditorOrVALROVIA()) {
                door.State = MapGate.GateState.Shine;
            } else if (ScTreasure.Inst.IsModeEditorOrVALROVIA()) {
                state = MapSubStageState.Open;
            }
        }
    }
}
