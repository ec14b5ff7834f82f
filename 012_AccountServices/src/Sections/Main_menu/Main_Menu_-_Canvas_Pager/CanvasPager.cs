/*
 * Splits a text into pages of at most maxCharacterPage characters and shows one page at a time in
 * a Text component. InitializeContent rebuilds the pages, raises onNewTextContent while the new
 * page count is already known, then shows the first page. SetPage raises onNewPage only when the
 * requested index is in range. Listeners read CurrentPageIndex and PagesCount from the pager
 * passed to them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using valrovia.ViewSystem;
using System;

namespace TalreLin.AccountServices.MainMenu.CanvasPager
{
    public class CanvasPager : MonoBehaviour
    {
        public int CurrentPageIndex { get; private set; }
        public int PagesCount { get { return pages.Count; } }

        public Action<CanvasPager> onNewTextContent;

        public Action<CanvasPager> onNewPage;
        
        [SerializeField]
        private int maxCharacterPage = 1500;

        [SerializeField]
        private Text textContainer = null;

        private string content;
        private readonly List<string> pages = new List<string>();
        
        public void InitializeContent(string content)
        {
            this.content = content;
            BuildPages();
            onNewTextContent?.Invoke(this);
            SetPage(0);
        }

        private void BuildPages()
        {
            pages.Clear();

            string contentToProcess = content;
            while(contentToProcess.Length > 0)
            {
                // Each pass takes the next block of up to maxCharacterPage characters, which may
                // split a word. For example, 3200 characters at 1500 give pages of 1500, 1500 and
                // 200. Empty content gives no pages.
                int maxCount = Mathf.Min(maxCharacterPage, contentToProcess.Length);
                var page = contentToProcess.Substring(0, maxCount);
                
                pages.Add(page);

                contentToProcess = contentToProcess.Remove(0, page.Length);
            }
        }
        
        public void SetPage(int _index)
        {
            // An index outside the range is still clamped into CurrentPageIndex, but the text is
            // not changed and no event is raised. For example, index 3 with three pages stores 2.
            // With no pages the clamp yields -1, so nothing is shown.
            CurrentPageIndex = Mathf.Clamp(_index, 0, pages.Count-1);            
            if (CurrentPageIndex == _index)
            {
                textContainer.text = pages[CurrentPageIndex];
                onNewPage?.Invoke(this);
            }
        }
    }
}
