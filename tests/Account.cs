// Boots the account product as the start does (servers' stand-ins, ProjectContext, "ScLoginAccess"), in a
// persistent-data folder of its own, and drives it as a user would.
using System;
using System.IO;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public static class Account
    {
        public const string Seed = "../../../../stubs/Servers/Backend/seed.json";

        public static void Boot(string seedPath = Seed)
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("bignumbers-test").FullName);
            Products.Boot("account", seedPath);
            Host.RunFrames(30);
        }

        /// <summary>Taps the active object at the path (as the start's tap does), then runs frames.</summary>
        public static void Tap(string path, int frames = 60)
        {
            GameObject target = GameObject.Find(path);
            Assert.True(target != null, $"no active object at {path}");
            var pointer = new PointerEventData(EventSystem.current) { pointerPress = target };
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);
            Host.RunFrames(frames);
        }

        public static void Type(string path, string text)
        {
            InputField input = GameObject.Find(path).GetComponent<InputField>();
            input.text = text;
            input.onEndEdit.Invoke(text);
            Host.RunFrame();
        }

        /// <summary>Logs in through the user-type screen as the seed's user, signing in at the sign-in stand-in.</summary>
        public static void LogIn(string userType, string user, int frames = 60)
        {
            Start.Servers.SignIn.User = user;
            Tap($"Canvas/UserType/{userType}", frames);
        }

        /// <summary>Quits the app and launches it again on the data it saved; the servers keep running.</summary>
        public static void Relaunch()
        {
            Host.Quit();
            Host.Boot("ScLoginAccess", Zenject.ProjectContext.EnsureIsInitialized);
            Host.RunFrames(30);
        }

        /// <summary>The account services' local file storage (their installer asset's file path).</summary>
        public static string DataFile => Path.Combine(Application.persistentDataPath, "data/accountservices.json");

        public static string ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        /// <summary>The dialog on screen (title, message), if one is.</summary>
        public static (string title, string message)? Dialog()
        {
            Transform dialog = GameObject.Find("ProjectContext/Dialogs/Choice")?.transform.Cast<Transform>().LastOrDefault();
            if (dialog == null) return null;
            return (dialog.Find("Title").GetComponent<Text>().text, dialog.Find("Message").GetComponent<Text>().text);
        }
    }
}
