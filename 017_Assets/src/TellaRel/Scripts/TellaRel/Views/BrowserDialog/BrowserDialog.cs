/*
 * Dialog that shows a URL in a native browser view. When a request is subscribed, it reads the
 * "url" parameter, opens it in an IOSBrowserDialog and wires up the close button. Closing
 * dismisses the browser outside the editor, logs the event, emits ClosedByUser, completes the
 * observer and removes listeners. Escape requests are ignored.
 */
using System;
using System.Collections.Generic;
using TalreLin.Analytics;
using TellaRel.UserDialogSystem;
using Ralvania.Browser;
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.BrowserDialog
{
    public class BrowserDialog : UserDialog<BrowserDialogResult>
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private valrovia.ViewSystem.View spinnerScreen;

        private IObserver<BrowserDialogResult> observer;
        private IBrowserDialog browserDialog;

        private IAnalytics analytics;
        
        public override void Start()
        {
            base.Start();

            // Null when no manager exists. Every analytics call below uses ?. and so skips
            // logging.
            analytics = TellaRelManager.Instance?.Analytics;
        }
        
        protected override void OnRequestSubscribed(IObserver<BrowserDialogResult> observer,
            Dictionary<string, object> parameters)
        {
            // Kept so HandleClose can report the result to the subscriber.
            this.observer = observer;
            this.closeButton.onClick.AddListener(HandleClose);

            analytics?.LogEvent("Browser Dialog Shown");

            // A new native browser is created for each request. A missing "url" entry throws
            // KeyNotFoundException here.
            browserDialog = new IOSBrowserDialog();
            browserDialog.OpenURL((string) parameters["url"]);
        }
        
        protected override void OnRequestDisposed()
        {
            ClearListeners();
        }

        protected override void OnRequestEscaped()
        {
        }

        private void ClearListeners()
        {
            this.closeButton.onClick.RemoveAllListeners();
        }

        private void HandleClose()
        {
            // The editor never dismisses the browser.
            if (!Application.isEditor)
            {
                browserDialog.Dismiss();
            }
            
            analytics?.LogEvent("Browser Dialog Closed");
            
            observer.OnNext(BrowserDialogResult.ClosedByUser);
            observer.OnCompleted();
            
            ClearListeners();
        }
    }
}
