/*
 * Wraps the dialog manager's generic Request, passing the URL under the "url" key that
 * BrowserDialog reads when the request is subscribed.
 */
using System;
using System.Collections.Generic;
using TellaRel.UserDialogSystem;

namespace TellaRel.BrowserDialog
{
    public static class BrowserDialogExtension
    {
        public static IObservable<BrowserDialogResult> RequestBrowserDialog(this IUserDialogManager manager, string url)
        {
            return manager.Request<BrowserDialogResult>(new Dictionary<string, object> {{"url", url}});
        }
    }
}
