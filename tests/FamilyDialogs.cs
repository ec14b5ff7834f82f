// The family app's choice dialogs (copies under the manager's UserChoiceDialogProvider): read the newest on screen, tap its buttons.
using System.Linq;
using System.Reflection;
using TellaRel.UserDialogSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
    public static class FamilyDialogs
    {
        public static UserChoiceDialog Shown => Object.FindObjectOfType<UserChoiceDialogProvider>()?.GetComponentsInChildren<UserChoiceDialog>().LastOrDefault();

        public static string Message => Field<Text>(typeof(UserDialog<bool>), "message").text;

        public static void Tap(string button, int frames = 60) => Account.Tap(Path(Field<Button>(typeof(UserChoiceDialog), button).transform), frames);

        static T Field<T>(System.Type type, string name) => (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Shown);

        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
