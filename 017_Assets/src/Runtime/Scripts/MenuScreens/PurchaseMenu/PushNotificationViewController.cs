/*
 * Controls the push-notification screen: Initialize sets the cross button, and each Launch rewires
 * the view events so each button completes the screen with a matching NextAction.
 */
using TellaRel.UserDialogSystem;
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    public class PushNotificationViewController : ScreenController<PushNotificationView>
    {
        public void Initialize(bool showCrossButton)
        {
            Screen.ShowCrossButton(showCrossButton);
        }

        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            // Removing the handlers first keeps repeated launches from attaching them twice;
            // removing a handler that isn't attached does nothing in C#.
            Unsubscribe();
            Subscribe();
        }

        private void Subscribe()
        {
            Screen.OnEnableNotifications += OnEnableNotifications;
            Screen.OnClose += Close;
        }

        private void Unsubscribe()
        {
            Screen.OnEnableNotifications -= OnEnableNotifications;
            Screen.OnClose -= Close;
        }

        private void OnEnableNotifications()
        {
            Debug.Log("Enable Notifications");
            // Only logs the choice and completes with Continue; the controller itself asks for no
            // notification permission.
            Complete(new PushNotificationViewScreenCompletion(PushNotificationViewScreenCompletion.NextAction.Continue));
        }

        private void Close()
        {
            Complete(new PushNotificationViewScreenCompletion(PushNotificationViewScreenCompletion.NextAction.Close));
        }
    }
}
