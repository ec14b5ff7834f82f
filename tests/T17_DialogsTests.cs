using System.Linq;
using TellaRel.UserDialogSystem;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The family app's dialogs on screen: the last one that a provider under the manager shows.</summary>
    static class FamilyDialog
    {
        public static Transform Shown(string provider = "UserChoiceDialogProvider") =>
            GameObject.Find($"TellaRelManager/Dialogs/{provider}").transform.Cast<Transform>().LastOrDefault(d => d.name.EndsWith("(Clone)") && d.gameObject.activeInHierarchy);

        public static string Message() => Shown()?.Find("Message").GetComponent<Text>().text;

        public static void Tap(string button, string provider = "UserChoiceDialogProvider", int frames = 60)
        {
            Transform target = Shown(provider)?.Find(button);
            Assert.True(target != null && target.gameObject.activeInHierarchy, $"no {button} on a dialog");
            var pointer = new PointerEventData(EventSystem.current) { pointerPress = target.gameObject };
            ExecuteEvents.Execute(target.gameObject, pointer, ExecuteEvents.pointerClickHandler);
            Host.RunFrames(frames);
        }
    }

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

            FamilyDialog.Tap("OkButton");
            Assert.False(reached);
            Assert.Equal("You are not connected to the internet.", FamilyDialog.Message());

            Host.SetOnline(true);
            FamilyDialog.Tap("OkButton");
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
            FamilyDialog.Tap("CloseButton");
            Assert.False(reached);
            Assert.Null(FamilyDialog.Message());

            bool? answer = null;
            Family.Manager.UserDialogManager.RequestChoice("Title", "Sure?", "Yes", "No").Subscribe(a => answer = a);
            Host.RunFrames(30);
            FamilyDialog.Tap("CancelButton");
            Assert.False(answer);
        }
    }
}
