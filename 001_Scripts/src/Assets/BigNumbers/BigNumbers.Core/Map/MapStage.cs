/*
 * Pans, zooms and centres a scaled map container under the orthographic main camera. Input comes
 * from single-touch or mouse drags, the scroll wheel and the selected stage choice. Update watches
 * the screen ratio, the wheel and stageChoice, and starts the Zoom and Focus coroutines.
 * LateUpdate runs the drag and inertia logic, which moves the container through Navigate. Every
 * move passes through ClampPosition, whose bounds depend on ratio, aspectScaleFactor and
 * zoomFactorAnimated, so Resize and Zoom refresh those fields before positions are clamped. Start
 * fills the shop and sub stage lists and the container, then sizes the container through
 * Initialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Maths;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Map {
    public class MapStage : Stage {
        /// <summary>
        /// Filled from child MapShop components in Start when left empty in the inspector; GetShop
        /// searches it by dealer.
        /// </summary>
        [SerializeField] private List<MapShop> shops;
        /// <summary>
        /// Filled from child components in Start when left empty; it supplies the focus targets and
        /// receives OnEnterMap in EnterStage.
        /// </summary>
        [SerializeField] private List<MapSubStage> subStages;

        /// <summary>
        /// zoomFactor is the requested zoom and zoomFactorAnimated the one applied to the
        /// container. zoomFactorOld is the last request a Zoom coroutine was started for.
        /// </summary>
        [SerializeField]
        private float
            zoomFactor = 1.8f;

        [SerializeField] private float zoomFactorOld = 1;
        [SerializeField] private float zoomFactorMax = 2.5f;
        [SerializeField] private float zoomFactorMin = 1;
        [SerializeField] private float zoomFactorAnimated = 1;
        [SerializeField] private Transform container;

        /// <summary>
        /// Screen width over height; Update compares it with ratioOld to decide when Resize must
        /// run.
        /// </summary>
        private float ratio;
        private float ratioOld;
        /// <summary>
        /// Vertical shift added to focus targets, equal to orthographicSize × (aspectScaleFactor −
        /// 1), e.g. 5 × (1.3333 − 1) ≈ 1.67 on a 1920x1080 screen.
        /// </summary>
        private float offsetY;
        /// <summary>
        /// ratio divided by originalRatio; 1 when the screen matches originalRatio and about 1.333
        /// at 1920x1080 (1.7778 / 1.3333).
        /// </summary>
        private float aspectScaleFactor;
        private Vector2 screenSize;
        private bool zooming;

        /// <summary>
        /// Setting StageChoice to a value different from stageChoiceOld makes the next Update
        /// animate a focus to it. The differing defaults make a focus attempt happen on the first
        /// frame.
        /// </summary>
        [SerializeField] private ScTreasure.StageChoice stageChoice = ScTreasure.StageChoice.Apple;
        [SerializeField] private ScTreasure.StageChoice stageChoiceOld = ScTreasure.StageChoice.None;

        /// <summary>
        /// Reference width-to-height ratio at which aspectScaleFactor is 1; all bounds and scales
        /// are relative to it.
        /// </summary>
        private float originalRatio = 1.3333334f;

        [SerializeField] private float draggingStartDuration = 0.2f;
        /// <summary>
        /// Seconds that dragging stays true after a drag is released, so GetBlockNavigation still
        /// reports it meanwhile.
        /// </summary>
        [SerializeField] private float draggingEndDuration = 0.2f;
        [SerializeField] private bool dragging;
        private bool draggingEnd;
        private bool draggingStartLapse;
        private float draggingLapseElapsed;
        /// <summary>
        /// Glide velocity in screen pixels per frame. It is taken from the last pointer delta on
        /// release and decays in ProcessNavigation.
        /// </summary>
        public Vector3 slowingDownVelocity;
        private Vector3 lastMousePosition;
        private Vector3 deltaMousePosition;
        private Vector2 lastTouchPosition;
        private Vector2 deltaTouchPosition;
        [SerializeField] private bool navigationEnabled = true;
        private Coroutine zoomCoroutine;
        private Coroutine focusCoroutine;
        /// <summary>
        /// Time.time of the last move sound; the sounds are spaced at least 0.6 s apart.
        /// </summary>
        private float LastMoveSound = 0;
        
        public List<MapSubStage> SubStages => subStages;

        public float ZoomFactor => zoomFactor;

        public float ZoomFactorOld => zoomFactorOld;

        public float ZoomFactorMax => zoomFactorMax;

        public float ZoomFactorMin => zoomFactorMin;

        public float ZoomFactorAnimated => zoomFactorAnimated;

        public bool NavigationEnabled {
            get => navigationEnabled;
            set => navigationEnabled = value;
        }

        public ScTreasure.StageChoice StageChoice {
            get => stageChoice;
            set => stageChoice = value;
        }

        /// <summary>
        /// epsilon is the speed below which the glide stops, deceleration sets its decay per
        /// second, and reboundFactor scales velocity bouncing off a bound. draggingDeltaPercentage
        /// is the fraction of screen height a pointer must travel before a drag starts.
        /// </summary>
        public float epsilon = 0.001f;
        public float deceleration = 0.88f;
        public float reboundFactor = 0.2f;
        public float draggingDeltaPercentage = 0.1f;
        private Vector2 draggingStartPosition;
        private Vector3 draggingStartPositionMouse;

        public override void Start() {
            base.Start();
            // An empty serialized list falls back to every matching child component, inactive ones
            // included.
            shops = shops.Count > 0 ? shops : GetComponentsInChildren<MapShop>(true).ToList();
            subStages = subStages.Count > 0 ? subStages : GetComponentsInChildren<MapSubStage>(true).ToList();
            // Falls back to a child named Container when none is assigned.
            container = container ? container : transform.Find("Container");
            ratio = GetCurrentRatio();
            aspectScaleFactor = ratio / originalRatio;

            // Initialize runs Resize and syncs zoomFactorOld and zoomFactorAnimated, so the first
            // Update does not start a Zoom animation.
            Initialize();
        }

        public void Update() {
            // screenSize starts at zero, so the first frame refreshes ratio; after that ratio is
            // recomputed only when the pixel size changes.
            if (Screen.width != screenSize.x || Screen.height != screenSize.y) {
                screenSize.Set(Screen.width, Screen.height);
                ratio = GetCurrentRatio();
            }

            // Resize refreshes aspectScaleFactor, offsetY and the container scale before zoom or
            // navigation use them this frame.
            if (ratio != ratioOld) {
                Resize();
            }

            float wheelDelta = Input.mouseScrollDelta.y;
            // Each wheel unit adds 0.2 to the requested zoom, e.g. 1.8 plus one notch gives 2.0,
            // clamped to the min and max. This also runs while navigation is disabled, and the
            // change is animated once navigation is enabled again.
            zoomFactor += wheelDelta * 0.2f;
            zoomFactor = Mathf.Clamp(zoomFactor, zoomFactorMin, zoomFactorMax);

            // The new Zoom starts from zoomFactorAnimated, the value currently shown, so
            // interrupting a running zoom does not jump. Zoom sets zoomFactorOld before its first
            // yield, so this branch fires once per change.
            if (zoomFactor != zoomFactorOld && navigationEnabled) {
                if (zoomCoroutine != null) {
                    StopCoroutine(zoomCoroutine);
                }

                zoomCoroutine = StartCoroutine(Zoom(zoomFactorAnimated, zoomFactor, .5f));
            }

            // stageChoiceOld is updated even when the choice cannot be focused, so an unfocusable
            // choice is not retried every frame.
            if (stageChoice != stageChoiceOld && navigationEnabled) {
                if (CanFocus(stageChoice)) {
                    if (focusCoroutine != null) {
                        StopCoroutine(focusCoroutine);
                    }

                    focusCoroutine = StartCoroutine(Focus(stageChoice, .8f));
                }

                stageChoiceOld = stageChoice;
            }
        }

        public void LateUpdate() {
            // Drag handling, and any glide in progress, pauses while navigation is disabled or the
            // basket is open.
            if (navigationEnabled && !TalreLin.BigNumbers.Core.Basket.BkBasket.Inst.m_IsOpen) {
                ProcessNavigation();
            }
        }

        private void Initialize() {
            Resize();
            zoomFactorOld = zoomFactor;
            zoomFactorAnimated = zoomFactor;
        }

        private void ProcessNavigation() {
            // Exactly one touch takes the touch path; otherwise the mouse path runs. Both share
            // the drag threshold, release inertia and the glide step at the end.
            if (Input.touchCount == 1) {
                Touch touch = Input.GetTouch(0);
                Vector2 touchPosition = touch.position;

                // A new press cancels any glide, resets the drag state and records only the start
                // point.
                if (touch.phase == TouchPhase.Began) {
                    slowingDownVelocity.Set(0, 0, 0);
                    draggingLapseElapsed = 0;
                    dragging = false;
                    draggingEnd = false;
                    draggingStartPosition = touch.position;
                } else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
                    deltaTouchPosition = touchPosition - draggingStartPosition;

                    if (!dragging) {
                        // Nothing moves until the pointer is more than draggingDeltaPercentage of
                        // the screen height from its start, e.g. 0.1 × 1080 = 108 px. That travel
                        // is not applied to the map, because later moves use only the per-frame
                        // delta.
                        if (deltaTouchPosition.magnitude > Screen.height * draggingDeltaPercentage) {
                            dragging = true;
                        }
                    } else if (dragging) {
                        Navigate(touchPosition - lastTouchPosition);
                    }
                } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                    if (dragging) {
                        draggingEnd = true;
                        // The last frame's delta becomes the glide velocity, so a fast flick keeps
                        // moving.
                        slowingDownVelocity = touchPosition - lastTouchPosition;
                        // The move sound plays at most once per 0.6 s: on touch release here and
                        // on mouse press below.
                        if (Time.time - LastMoveSound >= 0.6f) {
                            SoundMgr.PlaySoundOnCam("Sound/MoveDecor#03", 0.1f, false);
                            LastMoveSound = Time.time;
                        }
                    } else {
                        draggingEnd = false;
                    }
                }

                // Stored every frame, including on Began, so the first Moved delta is measured
                // from the press.
                lastTouchPosition = touchPosition;
            } else {
                Vector3 mousePosition = Input.mousePosition;

                if (Input.GetMouseButtonDown(0)) {
                    slowingDownVelocity.Set(0, 0, 0);
                    draggingLapseElapsed = 0;
                    dragging = false;
                    draggingEnd = false;
                    draggingStartPositionMouse = Input.mousePosition;
                    if (Time.time - LastMoveSound >= 0.6f) {
                        SoundMgr.PlaySoundOnCam("Sound/MoveDecor#03", 0.1f, false);
                        LastMoveSound = Time.time;
                    }
                } else if (Input.GetMouseButton(0)) {
                    deltaMousePosition = mousePosition - draggingStartPositionMouse;

                    if (!dragging) {
                        if (deltaMousePosition.magnitude > Screen.height * draggingDeltaPercentage) {
                            dragging = true;
                        }
                    } else if (dragging) {
                        Navigate(mousePosition - lastMousePosition);
                    }
                } else if (Input.GetMouseButtonUp(0)) {
                    if (dragging) {
                        draggingEnd = true;
                        slowingDownVelocity = mousePosition - lastMousePosition;
                    } else {
                        draggingEnd = false;
                    }
                }

                lastMousePosition = mousePosition;
            }

            // After release, dragging stays true for draggingEndDuration (0.2 s by default) and
            // then clears.
            if (draggingEnd) {
                draggingLapseElapsed += Time.deltaTime;

                if (draggingLapseElapsed >= draggingEndDuration) {
                    draggingLapseElapsed = 0;
                    draggingEnd = false;
                    dragging = false;
                }
            }

            // Velocity in pixels per frame is applied through Navigate while its length exceeds
            // epsilon.
            if (slowingDownVelocity.magnitude > epsilon) {
                Vector3 position = container.localPosition;

                // When the container sits at or past a bound and the velocity pushes further out,
                // that axis is reversed and both axes are scaled by reboundFactor. For example,
                // (-30, 10) at the negative-x limit becomes (6, 2). Only the first matching edge
                // is handled per frame.
                if (-position.x >= GetMaxX() && slowingDownVelocity.x < 0) {
                    // rebound
                    slowingDownVelocity.Set(-slowingDownVelocity.x * reboundFactor,
                        slowingDownVelocity.y * reboundFactor,
                        0);
                } else if (-position.x <= GetMinX() && slowingDownVelocity.x > 0) {
                    // rebound
                    slowingDownVelocity.Set(-slowingDownVelocity.x * reboundFactor,
                        slowingDownVelocity.y * reboundFactor,
                        0);
                } else if (-position.y >= GetMaxY() && slowingDownVelocity.y < 0) {
                    // rebound
                    slowingDownVelocity.Set(slowingDownVelocity.x * reboundFactor,
                        -slowingDownVelocity.y * reboundFactor,
                        0);
                } else if (-position.y <= GetMinY() && slowingDownVelocity.y > 0) {
                    // rebound
                    slowingDownVelocity.Set(slowingDownVelocity.x * reboundFactor,
                        -slowingDownVelocity.y * reboundFactor,
                        0);
                }

                Navigate(slowingDownVelocity);
                // Divides the velocity by 1 + deceleration × deltaTime each frame. At 60 fps with
                // 0.88 that is about 1.0147 per frame, leaving roughly 42 % of the speed after one
                // second.
                float slowingDownFactor = 1 + deceleration * Time.deltaTime;
                slowingDownVelocity /= slowingDownFactor;
            } else {
                // Snaps the tiny leftover velocity to zero.
                slowingDownVelocity.Set(0, 0, 0);
            }
        }

        /// <summary>
        /// Converts a pixel delta to world units: the visible width is 2 × orthographicSize × ratio
        /// and the height 2 × orthographicSize. On 1920x1080 with size 5, a 192 px drag moves 1.78
        /// units; the result is then clamped.
        /// </summary>
        private void Navigate(Vector3 delta) {
            container.Translate(
                delta.x / Screen.width * Camera.main.orthographicSize * ratio * 2,
                delta.y / Screen.height * Camera.main.orthographicSize * 2,
                0);
            container.position = ClampPosition(container.position);
        }

        /// <summary>
        /// Same conversion for touch deltas, which arrive as Vector2.
        /// </summary>
        private void Navigate(Vector2 delta) {
            container.Translate(
                delta.x / Screen.width * Camera.main.orthographicSize * ratio * 2,
                delta.y / Screen.height * Camera.main.orthographicSize * 2,
                0);
            container.position = ClampPosition(container.position);
        }

        public override void EnterStage() {
            base.EnterStage();
            // Each sub stage is notified after the base stage entry.
            subStages.ForEach(s => s.OnEnterMap());
        }

        /// <summary>
        /// True while a drag is in progress and for draggingEndDuration after its release.
        /// </summary>
        public bool GetBlockNavigation() {
            return dragging;
        }

        /// <summary>
        /// Recomputes aspectScaleFactor and offsetY from ratio, then rescales the container to
        /// aspectScaleFactor × zoomFactor (e.g. 1.333 × 1.8 = 2.4) and re-clamps it. Setting
        /// ratioOld stops Update calling it again until the ratio changes.
        /// </summary>
        private void Resize() {
            aspectScaleFactor = ratio / originalRatio;
            offsetY = Camera.main.orthographicSize * aspectScaleFactor - Camera.main.orthographicSize;
            container.localScale = new Vector3(
                aspectScaleFactor * zoomFactor,
                aspectScaleFactor * zoomFactor,
                aspectScaleFactor * zoomFactor);

            container.localPosition = ClampPosition(container.localPosition);
            ratioOld = ratio;
        }


        /// <summary>
        /// True when a sub stage carries the choice or the choice is Map, which targets (0,
        /// offsetY).
        /// </summary>
        public bool CanFocus(ScTreasure.StageChoice stageChoice) {
            return GetSubStage(stageChoice) || stageChoice == ScTreasure.StageChoice.Map;
        }

        /// <summary>
        /// Jumps at once without animation. A running focus animation is stopped first so it cannot
        /// overwrite the new position.
        /// </summary>
        public void Focus(ScTreasure.StageChoice stageChoice) {
            if (focusCoroutine != null) {
                StopCoroutine(focusCoroutine);
                focusCoroutine = null;
            }

            MapSubStage subStage = GetSubStage(stageChoice);
            Vector3 position;
            if (stageChoice == ScTreasure.StageChoice.Map) {
                // Map places the container at (0, offsetY) without clamping.
                position = new Vector3(0, offsetY, 0);
                container.localPosition = position;
            } else if (subStage) {
                // The container is moved opposite to the sub stage's local position, scaled like
                // the container, plus offsetY. A sub stage at (2, -1) with scale 2.4 and offsetY
                // 1.67 gives (-4.8, 4.07) before clamping.
                Vector3 subStagePosition = subStage.transform.localPosition;
                position = new Vector3(-subStagePosition.x * aspectScaleFactor * zoomFactorAnimated,
                    -subStagePosition.y * aspectScaleFactor * zoomFactorAnimated + offsetY,
                    0);
                position = ClampPosition(position);
                container.localPosition = position;
            } else {
                Debug.Log($"Map SubStage '{Enum.GetName(typeof(ScTreasure.StageChoice), stageChoice)}' found");
            }

            // Both fields are set equal so the next Update does not also start an animated focus.
            this.stageChoice = stageChoice;
            stageChoiceOld = stageChoice;
        }

        /// <summary>
        /// Animated form: it records the choice at once, then eases the container from its current
        /// local position to the clamped target with CircEaseOut over duration seconds. Each axis
        /// gets its start and change (target minus start). The target is computed once, using the
        /// zoom at the start; Update calls this only after CanFocus succeeds.
        /// </summary>
        public IEnumerator Focus(ScTreasure.StageChoice stageChoice, float duration) {
            this.stageChoice = stageChoice;
            stageChoiceOld = stageChoice;
            MapSubStage subStage = GetSubStage(stageChoice);
            var position = container.localPosition;
            Vector3 target;
            if (stageChoice == ScTreasure.StageChoice.Map) {
                target = new Vector3(0, offsetY, 0);
            } else {
                Vector3 subStagePosition = subStage.transform.localPosition;
                target = new Vector3(-subStagePosition.x * aspectScaleFactor * zoomFactorAnimated,
                    -subStagePosition.y * aspectScaleFactor * zoomFactorAnimated + offsetY,
                    0);
            }

            target = ClampPosition(target);
            float elapsed = 0;

            while (elapsed < duration) {
                elapsed += Time.deltaTime;

                float x = InterpolateFct.Interpol(InterpolateFct.Equations.CircEaseOut, elapsed, position.x,
                    target.x - position.x, duration);
                float y = InterpolateFct.Interpol(InterpolateFct.Equations.CircEaseOut, elapsed, position.y,
                    target.y - position.y, duration);

                Vector3 v3 = new Vector3(
                    x,
                    y,
                    target.z);

                container.localPosition = v3;

                yield return null;
            }
        }

        /// <summary>
        /// Lerps zoomFactorAnimated from from to to over duration, rescaling the container and
        /// re-clamping its position each frame, since lower zoom shrinks the bounds. Halfway
        /// through 1.8 to 2.0 the zoom is 1.9. zoomFactorOld is set first so Update treats the
        /// request as handled.
        /// </summary>
        public IEnumerator Zoom(float from, float to, float duration) {
            zoomFactorOld = zoomFactor;
            float elapsed = 0;

            while (elapsed < duration) {
                elapsed += Time.deltaTime;
                zoomFactorAnimated = Mathf.Lerp(from, to, elapsed / duration);
                container.localScale = new Vector3(
                    aspectScaleFactor * zoomFactorAnimated,
                    aspectScaleFactor * zoomFactorAnimated,
                    aspectScaleFactor * zoomFactorAnimated
                );
                container.localPosition = ClampPosition(container.localPosition);
                yield return null;
            }

            // Ends exactly on the target and clears the coroutine handle.
            zoomFactor = to;
            zoomFactorAnimated = to;
            zoomCoroutine = null;
        }

        public MapSubStage GetSubStage(ScTreasure.StageChoice _stageChoice) {
            return subStages.Find(s => s.StageChoice == _stageChoice);
        }

        public MapShop GetShop(MarketDeal.Dealer dealer) {
            return shops.Find(s => s.Dealer == dealer);
        }

        /// <summary>
        /// Returns the choice of the sub stage whose Shops list holds the dealer's shop, or Map
        /// when no shop matches the dealer.
        /// </summary>
        public ScTreasure.StageChoice GetShopStage(MarketDeal.Dealer dealer) {
            MapShop shop = GetShop(dealer);

            if (shop) {
                return subStages.Find(s => s.Shops.Contains(shop)).StageChoice;
            }

            return ScTreasure.StageChoice.Map;
        }

        /// <summary>
        /// Width over height, e.g. 1920 / 1080 = 1.7778.
        /// </summary>
        public float GetCurrentRatio() {
            return (float)Screen.width / (float)Screen.height;
        }

        /// <summary>
        /// The container's current uniform scale, including a zoom in progress.
        /// </summary>
        public float GetCurrentScaleFactor() {
            return zoomFactorAnimated * aspectScaleFactor;
        }

        /// <summary>
        /// Limits x and y to ± the distance the scaled map extends past the visible half-size; z is
        /// kept. Because originalRatio × aspectScaleFactor equals ratio after Resize, maxAllowedX
        /// is orthographicSize × ratio × (zoomFactorAnimated − 1). maxAllowedY is orthographicSize
        /// × (aspectScaleFactor × zoomFactorAnimated − 1). With size 5, ratio 1.7778 and zoom 1.8
        /// these are about 7.11 and 7, so x = -9 becomes -7.11.
        /// </summary>
        public Vector3 ClampPosition(Vector3 position) {
            float desiredHalfWidth = originalRatio * Camera.main.orthographicSize;
            float desiredHalfHeight = Camera.main.orthographicSize;

            float currentHalfWidth = Camera.main.orthographicSize * ratio;
            float currentHalfHeight = Camera.main.orthographicSize;

            float maxAllowedX = desiredHalfWidth * aspectScaleFactor * zoomFactorAnimated - currentHalfWidth;
            float maxAllowedY = desiredHalfHeight * aspectScaleFactor * zoomFactorAnimated - currentHalfHeight;

            float posX = position.x;
            float posY = position.y;

            if (Mathf.Abs(posX) > maxAllowedX) {
                posX = posX < 0 ? -maxAllowedX : maxAllowedX;
            }

            if (Math.Abs(posY) > maxAllowedY) {
                posY = posY < 0 ? -maxAllowedY : maxAllowedY;
            }

            position.Set(posX, posY, position.z);
            return position;
        }

        /// <summary>
        /// Reports whether x lies outside the horizontal bound ClampPosition enforces, without
        /// changing it.
        /// </summary>
        public bool ClampX(Vector3 position) {
            float desiredHalfWidth = originalRatio * Camera.main.orthographicSize;
            float currentHalfWidth = Camera.main.orthographicSize * ratio;
            float maxAllowedX = desiredHalfWidth * aspectScaleFactor * zoomFactorAnimated - currentHalfWidth;

            if (Mathf.Abs(position.x) > maxAllowedX) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports whether y lies outside the vertical bound ClampPosition enforces, without
        /// changing it.
        /// </summary>
        public bool ClampY(Vector3 position) {
            float desiredHalfHeight = Camera.main.orthographicSize;
            float currentHalfHeight = Camera.main.orthographicSize;
            float maxAllowedY = desiredHalfHeight * aspectScaleFactor * zoomFactorAnimated - currentHalfHeight;

            if (Math.Abs(position.y) > maxAllowedY) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The horizontal bound from ClampPosition; ProcessNavigation compares -position.x with it
        /// and with GetMinX for rebounds.
        /// </summary>
        public float GetMaxX() {
            float desiredHalfWidth = originalRatio * Camera.main.orthographicSize;
            float currentHalfWidth = Camera.main.orthographicSize * ratio;

            return desiredHalfWidth * aspectScaleFactor * zoomFactorAnimated - currentHalfWidth;
        }

        public float GetMinX() {
            float desiredHalfWidth = originalRatio * Camera.main.orthographicSize;
            float currentHalfWidth = Camera.main.orthographicSize * ratio;

            return -(desiredHalfWidth * aspectScaleFactor * zoomFactorAnimated - currentHalfWidth);
        }

        /// <summary>
        /// The vertical bound from ClampPosition; GetMinY is its negation.
        /// </summary>
        public float GetMaxY() {
            float desiredHalfHeight = Camera.main.orthographicSize;
            float currentHalfHeight = Camera.main.orthographicSize;

            return desiredHalfHeight * aspectScaleFactor * zoomFactorAnimated - currentHalfHeight;
        }

        public float GetMinY() {
            float desiredHalfHeight = Camera.main.orthographicSize;
            float currentHalfHeight = Camera.main.orthographicSize;

            return -(desiredHalfHeight * aspectScaleFactor * zoomFactorAnimated - currentHalfHeight);
        }
    }
}
