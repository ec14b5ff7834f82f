/*
 * Shows legal text for a chosen header through a canvas pager. Setting Header asks the injected
 * legal information for that header's text and hands it to the pager, which splits it into pages.
 * The viewer listens to two pager events: new content decides whether the viewer is visible, and
 * each new page resets and rebuilds the layout.
 */
#pragma warning disable 0649
using UnityEngine;
using Zenject;
using UI = UnityEngine.UI;
using TalreLin.AccountServices.Legal;
using TalreLin.AccountServices.MainMenu.CanvasPager;

namespace TalreLin.AccountServices.MainMenu
{
    public class LegalInfoViewer : valrovia.ViewSystem.View
    {
        /// <summary>
        /// Every assignment calls Refresh straight away, even when the value is unchanged, so the
        /// pager is reloaded and reset to its first page.
        /// </summary>
        public string Header
        {
            get { return header; }
            set
            {
                header = value;
                Refresh();
            }
        }

        [SerializeField]
        private CanvasPager.CanvasPager canvasPager = null;

        [SerializeField]
        private RectTransform verticalLayoutGroup = null;

        [SerializeField]
        [InjectOptional]
        private LegalInformation legalInformation = null;

        private string header;
        private string legalInformationContent;

        #region Initialization
        private void Awake()
        {
            // Subscribed in Awake, before Start, so that content loaded later through Header also
            // sets visibility.
            canvasPager.onNewTextContent += OnNewText;
        }

        private void OnNewText(CanvasPager.CanvasPager canvasPager)
        {
            // The viewer hides itself when the pager has one page or none. With the pager's
            // default 1500-character pages, that means any text up to 1500 characters.
            SetVisible(canvasPager.PagesCount > 1);
        }

        private void Start()
        {
            base.Start();
            canvasPager.onNewPage += RefreshLayout;
        }

        private void OnDestroy()
        {
            // Both handlers are removed so the pager no longer calls into this destroyed view.
            canvasPager.onNewPage -= RefreshLayout;
            canvasPager.onNewTextContent -= OnNewText;
        }
        #endregion

        protected void Refresh()
        {
            canvasPager.InitializeContent(legalInformation.GetLegalInfoContent(header));
        }

        private void RefreshLayout(CanvasPager.CanvasPager _canvasPager)
        {
            // Moves the layout back to its origin, then rebuilds it at once so it fits the new
            // page text in this frame.
            verticalLayoutGroup.anchoredPosition = Vector2.zero;
            UI.LayoutRebuilder.ForceRebuildLayoutImmediate(verticalLayoutGroup);
        }
    }
}
