/*
 * Shows a "current / total" page label for a canvas pager and lets UI buttons step through pages.
 * The label refreshes both on new text and on each page change. At Start the view deactivates
 * itself when the pager has one page or none.
 */
#pragma warning disable 0649
using valrovia.ViewSystem;
using UnityEngine.UI;
using UnityEngine;

namespace TalreLin.AccountServices.MainMenu.CanvasPager
{
    public class CanvasPagerView : View
    {
        [SerializeField]
        private CanvasPager canvasPager = null;

        [SerializeField]
        private Text pageIndex = null;

        private void Awake()
        {
            canvasPager.onNewPage += RefreshIndexView;
            canvasPager.onNewTextContent += RefreshIndexView;
        }

        public override void Start()
        {
            base.Start();
            gameObject.SetActive(canvasPager.PagesCount > 1);
        }

        private void OnDestroy()
        {
            canvasPager.onNewPage -= RefreshIndexView;
            canvasPager.onNewTextContent -= RefreshIndexView;
        }

        /// <summary>
        /// The increment comes from the UI, typically -1 or +1. A target outside the page range
        /// shows no new page, because SetPage only displays an index that is already in range.
        /// </summary>
        public void IncrementPage(int _increment)
        {
            canvasPager.SetPage(canvasPager.CurrentPageIndex + _increment);
        }

        private void RefreshIndexView(CanvasPager _canvasPager)
        {
            // The index is zero-based, so 1 is added for display: index 0 of 3 pages shows "1 /
            // 3".
            pageIndex.text = string.Format("{0} / {1}", _canvasPager.CurrentPageIndex+1, _canvasPager.PagesCount);
        }
    }
}
