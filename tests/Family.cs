// Boots the family app as the start does (servers' stand-ins, "TellaRelIntro" with the manager and the launch), in a
// persistent-data folder of its own; Account's Tap, Type, Shows and Dialog drive it as a user would.
using System;
using System.IO;
using System.Linq;
using Start;
using TellaRel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public static class Family
    {
        public const string Seed = "../../../../stubs/Servers/TellaRel/seed.json";

        /// <summary>Launches the app: a new stub user is signed in and, without access, the paywall opens.</summary>
        public static void Boot(string seedPath = Seed, int frames = 200)
        {
            // Each launch gets its own temporary data folder, as Account.Boot does.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("bignumbers-test").FullName);
            Products.Boot("family", seedPath);
            // 200 frames by default, enough for the stub sign-in and the paywall to open.
            Host.RunFrames(frames);
        }

        public static TellaRelManager Manager => TellaRelManager.Instance;
    }

    /// <summary>The family app's dialogs on screen: the last one that a provider under the manager shows.</summary>
    public static class FamilyDialog
    {
        /// <summary>
        /// Only active "(Clone)" children count, so the provider's own inactive children are never
        /// taken for a dialog.
        /// </summary>
        public static Transform Shown(string provider = "UserChoiceDialogProvider") =>
            GameObject.Find($"TellaRelManager/Dialogs/{provider}").transform.Cast<Transform>().LastOrDefault(d => d.name.EndsWith("(Clone)") && d.gameObject.activeInHierarchy);

        /// <summary>
        /// Null when no dialog is shown.
        /// </summary>
        public static string Message() => Shown()?.Find("Message").GetComponent<Text>().text;

        public static void Tap(string button, string provider = "UserChoiceDialogProvider", int frames = 60)
        {
            Transform target = Shown(provider)?.Find(button);
            // The button must exist and be active on the shown dialog. An inactive button fails
            // here instead of receiving a click.
            Assert.True(target != null && target.gameObject.activeInHierarchy, $"no {button} on a dialog");
            var pointer = new PointerEventData(EventSystem.current) { pointerPress = target.gameObject };
            ExecuteEvents.Execute(target.gameObject, pointer, ExecuteEvents.pointerClickHandler);
            Host.RunFrames(frames);
        }
    }
}
