/*
 * Creates one screenshot object per id under a parent container and starts each one loading its
 * image from the web. Whenever an image load reports back, the layout helper is asked to rebuild
 * on the next LateUpdate. Clear destroys every child of that container, including anything not
 * spawned here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TellaRel.Launchpad
{
    public class LaunchpadScreenshots : MonoBehaviour
    {
        [SerializeField] private ForceUpdateRectTransforms forceUpdateRectTransforms;
        [SerializeField] private RectTransform parent;
        [SerializeField] private GameObject screenshotPrefab;

        private List<LaunchpadScreenshot> screenshots = new List<LaunchpadScreenshot>();
        
        public void SpawnScreenshots(string[] ids)
        {
            foreach (string id in ids)
                SpawnScreenshot(id, () => forceUpdateRectTransforms.ForceUpdateOnNextLateUpdate());
        }
        
        private void SpawnScreenshot(string id, System.Action onImageLoaded)
        {
            screenshots = new List<LaunchpadScreenshot>();
            GameObject screenshot = Instantiate(screenshotPrefab, parent);
            LaunchpadScreenshot screenshotObject = screenshot.GetComponent<LaunchpadScreenshot>();
            screenshots.Add(screenshotObject);
            // Spawned inactive; nothing in this class activates it.
            screenshot.SetActive(false);
            screenshotObject.LoadImageFromWeb(id, onImageLoaded);
            
        }

        public void Clear()
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
                Destroy(parent.GetChild(i).gameObject);
        }
    }
}
