// The typed commands of the start: frames N, show, tap <object path>, drag <from path> <to path>, draw <object path> <x,y> ...,
// type <object path> <text>, key <name>, link <url>, signin <user> (who signs in at the sign-in server's page, the browser's
// stand-in), load <scene> (opens a scene by name, as the editor plays a scene that no other scene loads), quit.
// A name that several siblings share takes the "#n" that show prints after it (Item1(Clone)#2).
// A tap on an object with a collider and no UI handler (a touchable of the game) is a finger on the screen where the
// main camera shows it; on a UI element, the pointer events a click raises. A draw is a finger's stroke through the points,
// each in screen pixels from where the camera shows the object (x to the right, y up), as a digit is written with a finger.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    public class Commands
    {
        readonly TextWriter output;

        public Commands(TextWriter output) => this.output = output;

        /// <summary>Runs one command line; false once the user quits.</summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "frames":
                    int count = int.TryParse(argument, out int n) ? n : 1;
                    Host.RunFrames(count);
                    output.WriteLine($"ran {count} frames, t={Time.time:0.00}s");
                    break;
                case "show":
                    Show();
                    break;
                case "tap":
                    Tap(argument);
                    break;
                case "drag":
                    string[] ends = argument.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                    if (ends.Length < 2) output.WriteLine("drag needs two object paths: drag <from path> <to path>");
                    else Drag(ends[0], ends[1].Trim());
                    break;
                case "draw":
                    string[] stroke = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (stroke.Length < 2) output.WriteLine("draw needs an object path and points: draw <path> <x,y> <x,y> ...");
                    else Draw(stroke[0], stroke.Skip(1).ToArray());
                    break;
                case "type":
                    string[] parts = argument.Split(' ', 2);
                    Type(parts[0], parts.Length > 1 ? parts[1] : "");
                    break;
                case "key":
                    if (Enum.TryParse(argument, true, out KeyCode key))
                    {
                        Host.PressKey(key);
                        Host.RunFrame();
                        output.WriteLine($"pressed {key}");
                    }
                    else output.WriteLine($"no key named '{argument}'");
                    break;
                case "link":
                    Host.OpenDeepLink(argument);
                    Host.RunFrame();
                    output.WriteLine($"opened link {argument}");
                    break;
                case "signin":
                    if (Servers.SignIn == null && Servers.TellaRel == null) output.WriteLine("this product has no sign-in server");
                    else
                    {
                        if (Servers.SignIn != null) Servers.SignIn.User = argument;
                        else Servers.TellaRel.SignInUser = argument;
                        output.WriteLine($"the sign-in page signs in {argument}");
                    }
                    break;
                case "load":
                    SceneManager.LoadScene(argument);
                    Host.RunFrame();
                    output.WriteLine($"loaded {SceneManager.GetActiveScene().name}");
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine($"unknown command '{words[0]}': frames N, show, tap <path>, drag <from> <to>, draw <path> <x,y> ..., type <path> <text>, key <name>, link <url>, signin <user>, load <scene>, quit");
                    break;
            }
            return true;
        }

        void Show()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++) ShowScene(SceneManager.GetSceneAt(i));
            ShowScene(Host.DontDestroyOnLoadScene);
            foreach ((Rect rect, Texture image) in GUI.DrawnTextures)
            {
                string pixels = image is Texture2D texture ? $", colours: {texture.GetPixels().Distinct().Count()}" : "";
                output.WriteLine($"gui texture at ({rect.x:0}, {rect.y:0}) {rect.width:0}x{rect.height:0}: {(image ? $"{image.width}x{image.height}{pixels}" : "none")}");
            }
        }

        void ShowScene(Scene scene)
        {
            output.WriteLine($"scene {scene.name}{(scene == SceneManager.GetActiveScene() ? " (active)" : "")}");
            ShowObjects(scene.GetRootGameObjects().Select(root => root.transform), 1);
        }

        void ShowObjects(IEnumerable<Transform> transforms, int depth)
        {
            List<Transform> shown = transforms.Where(t => t.gameObject.activeSelf && t.GetComponent<Canvas>()?.enabled != false).ToList();
            foreach (Transform transform in shown)
            {
                string details = string.Concat(transform.gameObject.GetComponents<Component>().Select(Describe));
                List<Transform> named = shown.FindAll(t => t.name == transform.name);
                string number = named.Count > 1 ? $"#{named.IndexOf(transform) + 1}" : "";
                output.WriteLine($"{new string(' ', depth * 2)}{transform.name}{number}{details}");
                ShowObjects(transform.Cast<Transform>(), depth + 1);
            }
        }

        // GameObject.Find, or with "#n" names the n-th active of the siblings so named, as show numbers them.
        static GameObject Find(string path)
        {
            if (!path.Contains('#')) return GameObject.Find(path);
            IEnumerable<Transform> level = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt)
                .Append(Host.DontDestroyOnLoadScene).SelectMany(scene => scene.GetRootGameObjects()).Select(root => root.transform);
            Transform found = null;
            foreach (string part in path.Trim('/').Split('/'))
            {
                string[] name = part.Split('#');
                int number = name.Length > 1 && int.TryParse(name[1], out int n) ? n : 1;
                found = level.Where(t => t.gameObject.activeSelf && t.name == name[0]).Skip(number - 1).FirstOrDefault();
                if (found == null) return null;
                level = found.Cast<Transform>();
            }
            return found.gameObject;
        }

        static string Describe(Component component) => component switch
        {
            Button button => button.interactable ? " [button]" : " [button, disabled]",
            Toggle toggle => toggle.isOn ? " [toggle on]" : " [toggle off]",
            InputField input => $" [input \"{input.text}\"]",
            Dropdown dropdown => dropdown.options.Count > 0 ? $" [dropdown \"{dropdown.options[dropdown.value].text}\"]" : " [dropdown]",
            Text text => $" \"{text.text}\"",
            TextMesh text => $" \"{text.text}\"",
            Collider collider => collider.enabled ? " [touchable]" : "",
            TalreLin.BigNumbers.Utilities.GUIAnchor anchor when Host.ScreenPoint(anchor.gameObject) is Vector2 at => $" [at ({at.x:0}, {at.y:0})]",
            _ => "",
        };

        // Under a canvas that is switched off: nothing of it is drawn, nor can be tapped.
        public static bool Hidden(Transform transform) =>
            transform != null && (transform.GetComponent<Canvas>()?.enabled == false || Hidden(transform.parent));

        void Tap(string path)
        {
            GameObject target = Find(path);
            if (target == null || Hidden(target.transform))
            {
                output.WriteLine($"no active object at '{path}'");
                return;
            }
            if (Touchable(target))
            {
                if (ScreenPoint(target, path) is Vector2 point)
                {
                    Host.Touch(point);
                    RunWhileTouching();
                    output.WriteLine($"tapped {path} at ({point.x:0}, {point.y:0})");
                }
                return;
            }
            var pointer = new PointerEventData(EventSystem.current) { pointerPress = target };
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);
            Host.RunFrame();
            output.WriteLine($"tapped {path}");
        }

        void Drag(string fromPath, string toPath)
        {
            GameObject from = Find(fromPath), to = Find(toPath);
            if (from == null || to == null)
            {
                output.WriteLine($"no active object at '{(from == null ? fromPath : toPath)}'");
                return;
            }
            if (ScreenPoint(from, fromPath) is Vector2 start && ScreenPoint(to, toPath) is Vector2 end)
            {
                Host.Drag(start, end);
                RunWhileTouching();
                output.WriteLine($"dragged {fromPath} ({start.x:0}, {start.y:0}) to {toPath} ({end.x:0}, {end.y:0})");
            }
        }

        void Draw(string path, string[] points)
        {
            GameObject target = Find(path);
            if (target == null || Hidden(target.transform))
            {
                output.WriteLine($"no active object at '{path}'");
                return;
            }
            var offsets = new List<Vector2>();
            foreach (string point in points)
            {
                string[] xy = point.Split(',');
                if (xy.Length != 2 || !float.TryParse(xy[0], out float x) || !float.TryParse(xy[1], out float y))
                {
                    output.WriteLine($"'{point}' is not a point x,y");
                    return;
                }
                offsets.Add(new Vector2(x, y));
            }
            if (ScreenPoint(target, path) is Vector2 centre)
            {
                Host.Stroke(offsets.Select(offset => centre + offset).ToArray());
                RunWhileTouching();
                output.WriteLine($"drew {offsets.Count} points over {path} at ({centre.x:0}, {centre.y:0})");
            }
        }

        // What the game's touch manager finds by a ray from the camera: an object with a collider, not a UI element.
        static bool Touchable(GameObject target) =>
            target.GetComponent<IEventSystemHandler>() == null && (target.GetComponent<Collider>() ?? target.GetComponentInChildren<Collider>()) != null;

        Vector2? ScreenPoint(GameObject target, string path)
        {
            Vector2? point = Host.ScreenPoint(target);
            if (point == null) output.WriteLine($"no main camera shows '{path}'");
            return point;
        }

        // Down in the next frame, then each frame of the finger's path, until the frame it lifts in.
        static void RunWhileTouching()
        {
            do Host.RunFrame();
            while (Host.Touching);
        }

        void Type(string path, string text)
        {
            InputField input = Find(path)?.GetComponent<InputField>();
            if (input == null)
            {
                output.WriteLine($"no active input field at '{path}'");
                return;
            }
            input.text = text;
            input.onEndEdit.Invoke(text);
            Host.RunFrame();
            output.WriteLine($"typed into {path}");
        }
    }
}
