// Boots the account product as the start does (servers' stand-ins, ProjectContext, "ScLoginAccess"), in a
// persistent-data folder of its own, and drives it as a user would.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public static class Account
    {
        /// <summary>
        /// This path is relative to the directory the tests run from.
        /// </summary>
        public const string Seed = "../../../../stubs/Servers/Backend/seed.json";

        public static void Boot(string seedPath = Seed)
        {
            // Each boot gets a new temporary folder, so data saved by an earlier test or boot
            // never carries over.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("bignumbers-test").FullName);
            Products.Boot("account", seedPath);
            Host.RunFrames(30);
        }

        /// <summary>Taps the object on screen at the path (as the start's tap does), then runs frames.</summary>
        public static void Tap(string path, int frames = 60)
        {
            // The assertion fails with the path itself instead of tapping an object that is
            // missing or under a switched-off canvas.
            Assert.True(Shows(path), $"no object on screen at {path}");
            Tap(GameObject.Find(path), frames);
        }

        static void Tap(GameObject target, int frames)
        {
            // The target is given as the pressed object, as a real click would give it to its
            // handlers.
            var pointer = new PointerEventData(EventSystem.current) { pointerPress = target };
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);
            Host.RunFrames(frames);
        }

        public static void Type(string path, string text)
        {
            InputField input = GameObject.Find(path).GetComponent<InputField>();
            input.text = text;
            // Setting text does not raise onEndEdit, so it is raised here with the same text, as
            // if the user had finished typing.
            input.onEndEdit.Invoke(text);
            Host.RunFrame();
        }

        /// <summary>Logs in through the user-type screen as the seed's user, signing in at the sign-in stand-in.</summary>
        public static void LogIn(string userType, string user, int frames = 60)
        {
            Start.Servers.SignIn.User = user;
            Tap($"Canvas/UserType/{userType}", frames);
        }

        /// <summary>Ada, a student of the seed, logs in for the first time: she joins the class NUM4B, keeps the avatar
        /// she is given and plays.</summary>
        public static void PlayAsAda()
        {
            LogIn("Student", "student-ada");
            Type("Canvas/JoinClass/Code", "NUM4B");
            Tap("Canvas/JoinClass/Join");
            // Avatar validation gets 120 frames because it leads on into the game.
            Tap("Canvas/AvatarSelection/Editor/Validate", 120);
        }

        /// <summary>Quits the app and launches it again (on its first scene, or the one named) on the data it saved; the servers keep running.</summary>
        public static void Relaunch(string firstScene = "ScLoginAccess")
        {
            // The persistent-data variable is left as it is, so the relaunched app reads the
            // folder the last Boot made.
            Host.Quit();
            Host.Boot(firstScene);
            Host.RunFrames(30);
        }

        /// <summary>The app's local file storage, where the account services keep their data (the app context's storage).</summary>
        public static string DataFile => Path.Combine(Application.persistentDataPath, "data/app.json");

        /// <summary>The token of the session saved in the local file (null if no one is logged in).</summary>
        public static JToken SavedToken()
        {
            // The file holds an entries array of key/value pairs. The login's value is itself a
            // JSON string, so it is parsed a second time. When no entry is found, the result is
            // null.
            JToken entry = JObject.Parse(File.ReadAllText(DataFile))["entries"].FirstOrDefault(e => (string)e["key"] == "LoginAccess.Save");
            return entry == null ? null : JObject.Parse((string)entry["value"])["token"];
        }

        /// <summary>The object at the path is on screen: active, and under no canvas that is switched off.</summary>
        public static bool Shows(string path)
        {
            GameObject target = GameObject.Find(path);
            return target != null && !Commands.Hidden(target.transform);
        }

        /// <summary>The text of the Text component at the path.</summary>
        public static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

        public static string ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        /// <summary>The dialog on screen (title, message), if one is.</summary>
        public static (string title, string message)? Dialog()
        {
            Transform dialog = LastDialog();
            if (dialog == null) return null;
            // Each dialog is expected to have Title and Message children with Text components.
            return (dialog.Find("Title").GetComponent<Text>().text, dialog.Find("Message").GetComponent<Text>().text);
        }

        /// <summary>Taps a button of the dialog on screen (Ok, Cancel, Close or Overlay), then runs frames.</summary>
        public static void TapDialog(string button, int frames = 60)
        {
            Transform dialog = LastDialog();
            Assert.True(dialog != null, "no dialog on screen");
            Tap(dialog.Find(button).gameObject, frames);
        }

        /// <summary>
        /// The last child under Choice is taken as the dialog on top. The null-conditional also
        /// covers a missing Choice object, giving null.
        /// </summary>
        static Transform LastDialog() => GameObject.Find("ProjectContext/Dialogs/Choice")?.transform.Cast<Transform>().LastOrDefault();
    }
}
