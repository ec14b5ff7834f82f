/*
 * Tests the family app's dialogs. The internet gate shows a no-connection dialog and calls its
 * callback only after the device is online and Ok is tapped. A cancellable gate closes without
 * calling the callback. A choice dialog reports the user's answer through a UniRx subscription.
 */
using TellaRel.UserDialogSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class T17_DialogsTests
    {
        [Fact]
        public void T17_Dialogs_NoInternetGate_AsksToRetryUntilTheDeviceIsOnline()
        {
            Family.Boot();
            Host.SetOnline(false);
            bool reached = false;

            Family.Manager.InternetGate.EnsureInternetReachable(() => reached = true);
            Host.RunFrames(30);
            Assert.Equal("You are not connected to the internet.", FamilyDialog.Message());

            // While still offline, Ok does not pass the gate; the same dialog stays shown.
            FamilyDialog.Tap("OkButton");
            Assert.False(reached);
            Assert.Equal("You are not connected to the internet.", FamilyDialog.Message());

            Host.SetOnline(true);
            FamilyDialog.Tap("OkButton");
            // Once online, the same tap calls the callback and closes the dialog.
            Assert.True(reached);
            Assert.Null(FamilyDialog.Message());
        }

        [Fact]
        public void T17_Dialogs_CancellableGateAndChoice_ReportTheUsersAnswer()
        {
            Family.Boot();
            Host.SetOnline(false);
            bool reached = false;
            Family.Manager.InternetGate.EnsureInternetReachable(() => reached = true, cancelable: true);
            Host.RunFrames(30);
            // Closing a cancellable gate drops the callback.
            FamilyDialog.Tap("CloseButton");
            Assert.False(reached);
            Assert.Null(FamilyDialog.Message());

            bool? answer = null;
            Family.Manager.UserDialogManager.RequestChoice("Title", "Sure?", "Yes", "No").Subscribe(a => answer = a);
            Host.RunFrames(30);
            Transform dialog = FamilyDialog.Shown();
            Assert.Equal(("Title", "Sure?"), (dialog.Find("TitleText").GetComponent<Text>().text, dialog.Find("MessageText").GetComponent<Text>().text));
            // Cancel reports the answer as false.
            FamilyDialog.Tap("CancelButton");
            Assert.False(answer);
        }
    }
}
