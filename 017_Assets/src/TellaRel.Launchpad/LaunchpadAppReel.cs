/*
 * Shows a horizontally swipeable, endlessly wrapping carousel of apps that keeps at most two app
 * elements alive: the centred one and a neighbour spawned on the side the reel is being pulled
 * toward. Arrow keys and drag events move the reel's anchored x. Each Update turns that position
 * into a fractional offset from the current index, spawns or discards the neighbour, and promotes
 * the neighbour once the offset reaches a whole step. Initalize must run first. It records each
 * app's access and install state, which the owning view reads together with the closest app to
 * choose its buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TellaRel.Launchpad
{
    public class LaunchpadAppReel : MonoBehaviour
    {
        public RectTransform rectTransform;
        public CanvasGroup buttonGroup;
        
        [SerializeField] private RectTransform reel;
        [SerializeField] private GameObject appPrefab;

        public event System.Action<string> OnLearnMore;
        
        private List<LaunchpadAppItem> apps;
        /// <summary>
        /// Keyed by CurrentPlatformUri; the pair is (has access, is installed).
        /// </summary>
        private Dictionary<string, (bool, bool)> appsState = new Dictionary<string, (bool, bool)>();
        /// <summary>
        /// Not wrapped, so it can go negative or past the list length. App lookups wrap it with
        /// Mathf.Repeat, while reel positions use it unwrapped so that slot i always sits at i *
        /// Width.
        /// </summary>
        private int currentIndex;
        private bool initalized;
        private const float MIN_SWIPE_DISTANCE = 10;
        private const float SWIPE_DURATION = 0.3f;
        private const float TRANSITION_DURATION = 0.3f;
        private const float SPACING = 100;

        private LaunchpadAppElement currentApp;
        /// <summary>
        /// Neighbour being dragged or animated in; transitionDirection records the side it was
        /// spawned for (-1 for next, 1 for previous).
        /// </summary>
        private LaunchpadAppElement to;
        private Coroutine transition;
        private int transitionDirection;
        private float reelStartX;
        private float vpDragStartX;
        private float dragStartTime;
        private float screenWidth;

        public void Initalize(List<LaunchpadAppItem> apps)
        {
            screenWidth = Screen.width;
            this.apps = apps;
            
            foreach (LaunchpadAppItem app in this.apps)
            {
                bool hasAccess = false;
                if (TellaRelManager.Instance != null)
                {
                    hasAccess = TellaRelManager.Instance.AccessService.HasAccessToFeature(app.FeatureName);
                }
                // Freemium apps count as accessible even without the feature.
                bool hasAccessToApp = app.hasFreemiumMode || hasAccess;
                bool isInstalled = VALROVIA.AppsInstalled.AppInstalledChecker.IsAppInstalled(app.CurrentPlatformUri);

                // For the running app's own entry, game access also grants access.
                if (app.CurrentPlatformUri.StartsWith(Application.identifier))
                {
                    if (TellaRelManager.Instance.AccessService.HasAccessToGame)
                        hasAccessToApp = true;
                }
                
                // Add throws if two items share a platform URI.
                appsState.Add(app.CurrentPlatformUri, (hasAccessToApp, isInstalled));
            }
            
            // FindIndex yields -1 when the running app isn't listed, so Max falls back to the
            // first app.
            currentIndex = Mathf.Max(apps.FindIndex(x => x.CurrentPlatformUri == Application.identifier), 0);
            currentApp = SpawnApp(apps[currentIndex], 0);
            // The element's reveal and hide animation drives the launch button group's alpha.
            currentApp.onAnimate += SetLaunchButtonAlpha;
            initalized = true;
        }

        public LaunchpadAppItem GetClosestApp()
        {
            int index = EvaluateClosestIndex();
            // Example: with 5 apps, a closest index of 6 or -4 wraps to 1.
            return apps[(int) Mathf.Repeat(index, apps.Count)];
        }

        public (bool, bool) GetAppState(string bundleId)
        {
            return appsState[bundleId];
        }
        
        private void Update()
        {
            if (!initalized)
            {
                return;
            }
            
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                Left();
            }

            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                Right();
            }
            
            float progress = CalcOffset();

            if (to != null)
            {
                // If the drag reverses past the centre, the neighbour is on the wrong side, so it
                // is discarded and a new one is spawned below for the new direction.
                if ((int)Mathf.Sign(progress) != transitionDirection)
                {
                    to.onAnimate -= SetLaunchButtonAlpha;
                    Destroy(to.gameObject);
                    to = null;
                }
            }
            
            // A negative offset means the reel moved left, revealing the next app one Width right
            // of the current slot; a positive offset reveals the previous app to the left.
            if (progress < 0)
            {
                if (to == null)
                {
                    to = SpawnApp(apps[(int) Mathf.Repeat(currentIndex + 1, apps.Count)], Width * currentIndex + Width);
                    to.onAnimate += SetLaunchButtonAlpha;
                    transitionDirection = -1;
                }
            }
            else if (progress > 0)
            {
                if (to == null)
                {
                    to = SpawnApp(apps[(int) Mathf.Repeat(currentIndex - 1, apps.Count)], Width * currentIndex - Width);
                    to.onAnimate += SetLaunchButtonAlpha;
                    transitionDirection = 1;
                }
            }

            // A full step is complete. The index moves opposite to the offset's sign (offset -1
            // means the next app, index +1) and the neighbour becomes current, so the offset from
            // the new index is back near 0.
            if (Mathf.Abs(progress) >= 1)
            {
                currentIndex -= (int)Mathf.Sign(progress);

                if (currentApp != null)
                {
                    currentApp.onAnimate -= SetLaunchButtonAlpha;
                    Destroy(currentApp.gameObject);
                }
                currentApp = to;
                to = null;
            }
        }

        public void SetButtonAlpha(float alpha)
        {
            currentApp.SetAlpha(alpha);
        }
        private void SetLaunchButtonAlpha(float alpha)
        {
            buttonGroup.alpha = alpha;
        }

        private float Width => reel.rect.width + SPACING;

        /// <summary>
        /// Distance of the reel from the current slot, in Widths; 0 when centred. Example: Width
        /// 1100, index 2 and reel x -2750 give (-2750 + 2200) / 1100 = -0.5, halfway to the next
        /// app. Values within a few epsilon snap to exactly 0, so a centred reel spawns no
        /// neighbour.
        /// </summary>
        private float CalcOffset()
        {
            float progress = (reel.anchoredPosition.x + (currentIndex * Width)) / Width;

            if (Mathf.Abs(progress) <= Mathf.Epsilon * 2)
                progress = 0;

            return progress;
        }

        /// <summary>
        /// Ignored while a transition runs; -1 animates toward the previous app, and Right's 1
        /// toward the next.
        /// </summary>
        private void Left()
        {
            if (transition == null)
            {
                transition = StartCoroutine(StartTransition(-1));
            }
        }

        private void Right()
        {
            if (transition == null)
            {
                transition = StartCoroutine(StartTransition(1));
            }
        }

        /// <summary>
        /// Eases the reel one Width from the current slot. t starts at the current offset, so a
        /// partly dragged reel covers only the remaining distance. The final exact placement makes
        /// the offset reach 1, so Update performs the swap.
        /// </summary>
        private IEnumerator StartTransition(int direction)
        {
            float startPos = Width * -currentIndex;
            float t = Mathf.Abs(CalcOffset());

            while (t < 1.0f)
            {
                t += Time.deltaTime / TRANSITION_DURATION;
                reel.anchoredPosition =
                    new Vector2(startPos + OutQuad(0, 1, t) * Width * -direction, reel.anchoredPosition.y);
                yield return 0;
            }
            
            reel.anchoredPosition = new Vector2(startPos + Width * -direction, reel.anchoredPosition.y);
            transition = null;
        }

        private LaunchpadAppElement SpawnApp(LaunchpadAppItem app, float xPos)
        {
            // Elements are children of the reel, so moving the reel moves them;
            // LaunchpadAppElement treats its parent as the reel.
            RectTransform rect = Instantiate(appPrefab, reel).transform as RectTransform;
                
            rect!.anchoredPosition = new Vector2(xPos, 0);
            
            LaunchpadAppElement appElement = rect.gameObject.GetComponent<LaunchpadAppElement>();
            appElement.Initialize(app, OnLearnMoreClicked);
            
            return appElement;
        }

        public void OnDragStart(BaseEventData eventData)
        {
            PointerEventData pointerData = eventData as PointerEventData;
            reelStartX = reel.anchoredPosition.x;
            dragStartTime = Time.time;
            // Pointer x is stored as a fraction of screen width so that OnDrag can scale movement
            // to the container's width.
            vpDragStartX = pointerData!.position.x / screenWidth;
        }

        public void OnDrag(BaseEventData eventData)
        {
            PointerEventData pointerData = eventData as PointerEventData;
            float normalizedDragOffset = pointerData!.position.x / screenWidth;
            // Example: screen 1000 px, container 800 wide, pointer moving from 500 to 600 gives
            // (0.6 - 0.5) * 800 = 80 units.
            float added = (normalizedDragOffset - vpDragStartX) * rectTransform.rect.width;
            reel.anchoredPosition = new Vector2(reelStartX + added, reel.anchoredPosition.y);
        }

        public void OnDragEnd(BaseEventData eventData)
        {
            PointerEventData pointerData = eventData as PointerEventData;
            float normalizedDragOffset = pointerData!.position.x / screenWidth;
            float distanceAdded = normalizedDragOffset - vpDragStartX;
            float distance = Mathf.Abs(distanceAdded * rectTransform.rect.width);
            
            // A flick quicker than SWIPE_DURATION seconds and longer than MIN_SWIPE_DISTANCE units
            // completes a step toward the side Update last spawned a neighbour for.
            if (Time.time - dragStartTime < SWIPE_DURATION && distance > MIN_SWIPE_DISTANCE)
            {
                if (transitionDirection < 0) Right(); else Left();
                return;
            }
            
            float currentOffset = CalcOffset();

            // Otherwise the reel settles. Past half a step it continues to the neighbour; under
            // half it snaps back.
            if (transition == null && Mathf.Abs(currentOffset) > 0)
            {
                int direction = -(int) Mathf.Sign(currentOffset);
                // Snapping back works by relabelling. The neighbour becomes currentApp and the
                // index moves to its slot, then the transition animates the reel back to the old
                // slot, where Update sees a full step and swaps the original element in again.
                // Example: offset 0.3 at index 3 makes the index 2 and starts StartTransition(1)
                // with t 0.7, ending at x = -3 * Width.
                if (Mathf.Abs(currentOffset) < 0.5)
                {
                    (currentApp, to) = (to, currentApp);
                    transitionDirection = direction;
                    direction *= -1;
                    currentIndex += -(int)Mathf.Sign(currentOffset);
                }
                transition = StartCoroutine(StartTransition(direction));
            }
        }

        private int EvaluateClosestIndex()
        {
            // Nearest slot to the reel's position, unwrapped; for example, x = -2.6 * Width rounds
            // to 3.
            return Mathf.RoundToInt(-(reel.anchoredPosition.x / Width));
        }

        public void OnLearnMoreClicked(string bundleId)
        {
            // Relays an element's learn-more click to the reel's listeners.
            OnLearnMore(bundleId);
        }

        /// <summary>
        /// Quadratic ease-out: t 0.5 returns 0.75 of the range, and t 1 returns the full range.
        /// </summary>
        private float OutQuad(float from, float to, float t)
        {
            float progress = to - from;
            t /= 1;
            return -progress * t * (t - 2) + from;
        }
    }
}
