/*
 * Shows the push-notification prompt with an optional cross button and raises one event for each
 * of its two buttons, which its controller handles.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TellaRel.PurchaseMenu
{
    public class PushNotificationView : View
    {
        [SerializeField] private Button crossButton = default;

        public event Action OnEnableNotifications;
        public event Action OnClose;

        public void ShowCrossButton(bool showCrossButton)
        {
            crossButton.gameObject.SetActive(showCrossButton);
        }

        public void OnEnableNotificationsClicked()
        {
            OnEnableNotifications.Invoke();
        }

        public void OnCloseButtonClicked()
        {
            OnClose.Invoke();
        }
    }
}
