/*
 * Completion result of the push-notification screen that carries the next action and logs it when
 * created.
 */
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    public class PushNotificationViewScreenCompletion : ScreenCompletionDefault
    {
        private NextAction next;
        public NextAction Next => next;

        public PushNotificationViewScreenCompletion(NextAction next)
        {
            Debug.Log($"{nameof(PushNotificationView)} complete with: {next}");
            this.next = next;
        }

        public enum NextAction
        {
            Close,
            Continue
        }
    }
}
