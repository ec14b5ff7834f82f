/*
 * Presents one app in the reel: a logo, a learn-more button and an instantiated island prefab.
 * Each frame it measures its distance from the reel's centre. Within about 1% it animates the logo
 * up, larger and opaque, and past about 6% it animates back. Each animation step reports its alpha
 * through onAnimate, which the reel uses to fade the launch buttons. The element must be a direct
 * child of the reel, because Initialize takes the parent as the reel.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.Launchpad
{
    public class LaunchpadAppElement : MonoBehaviour
    {
        [SerializeField] private CanvasGroup learnMoreButtonCanvasGroup;
        [SerializeField] private Image learnMoreButton;
        [SerializeField] private Image logo;
        [SerializeField] private RectTransform prefabContainer;

        public event Action<float> onAnimate;
        
        /// <summary>
        /// Seconds for a full reveal or hide; a partial animation takes proportionally less.
        /// </summary>
        public float animDuration = 1.0f;
        
        private string bundleId;
        private Action<string> onLearnMore;
        private RectTransform selfRect;
        private RectTransform reelRect;
        private bool logoShowing = false;
        private Coroutine animationRoutine;
        private float _alpha;
        private float lastFrame;

        public void Initialize(LaunchpadAppItem app, Action<string> onLearnMore)
        {
            bundleId = app.CurrentPlatformUri;
            this.onLearnMore = onLearnMore;
        
            learnMoreButton.color = app.learnMoreButtonColor;
            logo.sprite = app.logo;
            Instantiate(app.island, prefabContainer);
        
            selfRect = (RectTransform) transform;
            // The parent is the reel; Update adds both positions to place the element relative to
            // the reel's container.
            reelRect = (RectTransform)selfRect.parent;

            // Starts hidden and non-interactive; Update reveals it once it is centred.
            alpha = 0;
            learnMoreButtonCanvasGroup.interactable = false;
        }

        /// <summary>
        /// Clamped to 0..1 and applied to the logo colour and the learn-more group together.
        /// </summary>
        private float alpha
        {
            get => _alpha;
            set
            {
                _alpha = Mathf.Clamp01(value);
                logo.color = new Color(logo.color.r, logo.color.g, logo.color.b, _alpha);
                learnMoreButtonCanvasGroup.alpha = _alpha;
            }
        }

        private void Update()
        {
            float x = reelRect.anchoredPosition.x + selfRect.anchoredPosition.x;
            // 1 when centred, falling to 0 one reel width away. Example: width 1000 and x 30 give
            // 0.97, which lies between the thresholds, so nothing starts; the gap between 0.94 and
            // 0.99 keeps it from toggling back and forth near the edge.
            float perc = 1 - Mathf.Clamp01(Mathf.Abs(x) / reelRect.rect.width);

            if (logoShowing)
            {
                if (perc < 0.94f)
                {
                    // StartCoroutine runs HideLogo up to its first yield at once, so it stops the
                    // previous routine and flips logoShowing before the new handle is stored here.
                    animationRoutine = StartCoroutine(HideLogo());
                }
            }
            else
            {
                if (perc > 0.99f)
                {
                    animationRoutine = StartCoroutine(RevealLogo());
                }
            }
        }

        private IEnumerator RevealLogo()
        {
            KillAnimationRoutine();
            logoShowing = true;
            learnMoreButtonCanvasGroup.interactable = true;

            lastFrame = Time.time;
            // Resumes from the current alpha, so a reveal that interrupts a hide continues from
            // the same point.
            float t = _alpha;
            float delta = 0;
            do
            {
                // Elapsed time comes from Time.time between frames; the loop ends once t reaches
                // 1.
                delta = (Time.time - lastFrame);
                lastFrame = Time.time;
                t += delta / animDuration;
                alpha = Mathf.Clamp01(t);
                onAnimate?.Invoke(alpha);
                SetLogoYPosition(t);
                yield return 0;
            } while (t < 1);
            
            animationRoutine = null;
        }

        private IEnumerator HideLogo()
        {
            KillAnimationRoutine();
            logoShowing = false;
            learnMoreButtonCanvasGroup.interactable = false;

            lastFrame = Time.time;
            float t = _alpha;
            float delta = 0;
            do
            {
                delta = (Time.time - lastFrame);
                lastFrame = Time.time;
                t -= delta / animDuration;
                alpha = t;
                onAnimate?.Invoke(alpha);
                SetLogoYPosition(t);
                yield return 0;
            } while (t > 0);
            
            animationRoutine = null;
        }

        /// <summary>
        /// Touches only the learn-more group, not _alpha or the logo; the next animation frame
        /// overwrites it.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            learnMoreButtonCanvasGroup.alpha = alpha;
        }

        private void SetLogoYPosition(float t)
        {
            t = Mathf.Clamp01(t);
            logo.rectTransform.anchoredPosition =
                new Vector2(logo.rectTransform.anchoredPosition.x, Mathf.Lerp(-220, -85, t));
            logo.transform.localScale = Vector3.Lerp(Vector3.one * 0.25f, Vector3.one, t);
        }

        private void KillAnimationRoutine()
        {
            if (animationRoutine != null)
            {
                StopCoroutine(animationRoutine);
                animationRoutine = null;
            }
        }
        private void OnDestroy()
        {
            KillAnimationRoutine();
        }

        public void OnLearnMoreClicked()
        {
            onLearnMore?.Invoke(bundleId);
        }
    }
}
