/*
 * Drives the launchpad home screen. Each frame it asks the reel for the app closest to centre and
 * shows exactly one of download, unlock or play for it, and button presses are forwarded as events
 * carrying that app's bundle id. A learn-more click from the reel opens a drawer by animating the
 * vertical scroll content while fading the home controls out and the drawer controls in; closing
 * reverses this. Initalize must be called first, since it sets up the reel and subscribes to the
 * reel and the drawer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TellaRel.Launchpad
{
    public class LaunchpadView : View
    {
        public event Action<string> OnPlay;
        public event Action<string> OnDownload;
        public event Action<string> OnUnlockApp;
        public event Action<string> OnLearnMore;
        public event Action OnUnlockAllApps;
        public event Action OnProfileSelected;
        
        [SerializeField] private ForceUpdateRectTransforms forceUpdateRectTransforms;
        [SerializeField] private GameObject playButton;
        [SerializeField] private GameObject downloadButton;
        [SerializeField] private GameObject unlockButton;
        [SerializeField] private LaunchpadAppReel appReel;
        [SerializeField] private LaunchpadLearnMore learnMore;
        [SerializeField] private CanvasGroup homeCanvasGroup;
        [SerializeField] private CanvasGroup homeButtonGroup;
        [SerializeField] private CanvasGroup learnMoreButtonGroup;
        [SerializeField] private ScrollRect verticalScrollRect;
        [SerializeField] private GameObject LearnMoreMenu;
        
        /// <summary>
        /// Refreshed every frame in UpdateButtons and read by the click handlers and the drawer.
        /// </summary>
        private string closestAppBundleId = string.Empty;
        /// <summary>
        /// One drawer animation at a time: KillAnimation stops the previous one before a new one
        /// starts.
        /// </summary>
        private Coroutine drawerAnim;
        
        private bool initalized;
        
        public void Initalize(List<LaunchpadAppItem> apps)
        {
            appReel.Initalize(apps);
            Subscribe();
            forceUpdateRectTransforms.ForceUpdateOnNextLateUpdate();
            initalized = true;
        }

        void Update()
        {
            if (!initalized)
            {
                return;
            }

            UpdateButtons();
        }

        
        private void UpdateButtons()
        {
            LaunchpadAppItem closestApp = appReel.GetClosestApp();
            closestAppBundleId = closestApp.CurrentPlatformUri;
            (bool hasAccess, bool isInstalled) = appReel.GetAppState(closestAppBundleId);
            // Not installed shows download, installed without access shows unlock, and installed
            // with access shows play, so exactly one button is active.
            downloadButton.SetActive(!isInstalled);
            unlockButton.SetActive(isInstalled && !hasAccess);
            playButton.SetActive(isInstalled && hasAccess);
        }
        
        public void OnPlayButtonClicked()
        {
            OnPlay(closestAppBundleId);
        }
        
        public void OnDownloadButtonClicked()
        {
            OnDownload(closestAppBundleId);
        }
        
        public void OnUnlockAppButtonClicked()
        {
            OnUnlockApp(closestAppBundleId);
        }

        public void OnUnlockAllAppsButtonClicked()
        {
            OnUnlockAllApps();
        }

        public void OnProfileButtonClicked()
        {
            OnProfileSelected();
        }

        private void OnLearnMoreClicked(string bundleId)
        {
            // The bundle id passed in is not used; the drawer shows the app currently closest to
            // centre.
            LaunchpadAppItem app = appReel.GetClosestApp();
            OpenLearnMoreDrawer(app);
        }

        public void OpenLearnMoreDrawer(LaunchpadAppItem app)
        {
            KillAnimation();
            (bool hasAccess, bool isInstalled) = appReel.GetAppState(closestAppBundleId);
            learnMore.SetAppInfo(app, isInstalled);
            // Screenshots are requested only after the open animation finishes.
            drawerAnim = StartCoroutine(OpenDrawerAnim(() => { learnMore.LazyLoadImages(app); }));
        }
        
        private void OnCloseLearnMore()
        {
            KillAnimation();
            drawerAnim = StartCoroutine(CloseDrawerAnim());
        }
        private IEnumerator OpenDrawerAnim(Action onComplete)
        {
            LearnMoreMenu.SetActive(true);
            
            // Home input is blocked for the whole animation; drawer input is enabled only at the
            // end.
            homeButtonGroup.interactable = homeButtonGroup.blocksRaycasts = false;
            homeCanvasGroup.blocksRaycasts = false;
            
            const float DURATION = 0.3f;
            float t = 0;
            do
            {
                t = Mathf.Clamp01(t + (Time.deltaTime / DURATION));

                // 1 - Clamp01(t / 0.3) fades the home buttons during the first 0.3 of t (alpha 0.5
                // at t 0.15) and keeps them at 0 afterward.
                homeButtonGroup.alpha = appReel.buttonGroup.alpha = 1-Mathf.Clamp01(t / DURATION);
                appReel.SetButtonAlpha(homeButtonGroup.alpha);
                
                learnMoreButtonGroup.alpha = t;

                // The drawer moves to 200 pixels along an ease-in-out curve.
                float distance = InOutQuad(0, 1, t);
                
                SetDrawerPosition(distance * 200);
                yield return null;
            } while (t < 1);

            drawerAnim = null;
            learnMoreButtonGroup.interactable = learnMoreButtonGroup.blocksRaycasts = true;
            verticalScrollRect.vertical = true;
            onComplete?.Invoke();
        }

        private IEnumerator CloseDrawerAnim()
        {
            verticalScrollRect.vertical = false;
            learnMoreButtonGroup.interactable = learnMoreButtonGroup.blocksRaycasts = false;
            
            const float DURATION = 0.3f;
            // Starts from wherever the content is now, after any scrolling, negated back from
            // SetDrawerPosition's convention, so closing eases from there to 0.
            float startY = -verticalScrollRect.content.GetTop();
            float t = 1;
            do
            {
                // t runs from 1 down to 0, so the home alpha stays 0 until t drops below 0.3 and
                // reaches 1 at the end.
                t = Mathf.Clamp01(t - (Time.deltaTime / DURATION));
                
                homeButtonGroup.alpha = appReel.buttonGroup.alpha = 1-Mathf.Clamp01(t / DURATION);
                appReel.SetButtonAlpha(homeButtonGroup.alpha);
                
                learnMoreButtonGroup.alpha = t;

                float distance = InOutQuad(0, 1, t);
                
                SetDrawerPosition(distance * startY);
                yield return null;
            } while (t > 0);

            drawerAnim = null;
            homeButtonGroup.interactable = homeButtonGroup.blocksRaycasts = true;
            homeCanvasGroup.blocksRaycasts = true;
            learnMoreButtonGroup.interactable = learnMoreButtonGroup.blocksRaycasts = false;
            // The menu is deactivated only after the animation reaches 0.
            LearnMoreMenu.SetActive(false);
        }

        private void SetDrawerPosition(float pixels)
        {
            verticalScrollRect.content.SetTop(-pixels);
        }

        private void KillAnimation()
        {
            if (drawerAnim != null)
            {
                StopCoroutine(drawerAnim);
                drawerAnim = null;
            }
        }

        private void Subscribe()
        {
            appReel.OnLearnMore += OnLearnMoreClicked;
            learnMore.OnClose += OnCloseLearnMore;
        }

        private void Unsubscribe()
        {
            appReel.OnLearnMore -= OnLearnMoreClicked;
            learnMore.OnClose -= OnCloseLearnMore;
        }


        /// <summary>
        /// Removes the reel and drawer handlers and stops any running drawer animation.
        /// </summary>
        private void OnDestroy()
        {
            Unsubscribe();
            KillAnimation();
        }
        
        /// <summary>
        /// Quadratic ease-in-out over t in 0..1, doubled inside: t 0.25 gives 0.125, t 0.5 gives
        /// 0.5, and t 1 gives the full range.
        /// </summary>
        private float InOutQuad(float from, float to, float t)
        {
            float progress = to - from;
            t /= .5f;
            
            if (t < 1) 
                return progress / 2 * t * t + from;
            
            t--; 
            
            return -progress / 2 * ((t) * (t - 2) - 1) + from;
        }
    }
}
