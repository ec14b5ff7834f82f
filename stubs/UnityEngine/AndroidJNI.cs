// Stand-in for Unity's Android Java interop (AndroidJavaObject, AndroidJavaClass): no Java VM runs, so static fields
// are kept per class and each call is printed and kept as the device would receive it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, object> statics = new();
        static readonly List<string> calls = new();

        // What the object stands for: its class name, or the call that returned it.
        readonly string name;

        internal AndroidJavaObject(string name) => this.name = name;

        /// <summary>The calls made so far, e.g. "a.B.getInstance().close()" (not Unity's).</summary>
        public static IReadOnlyList<string> Calls => calls;

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            string call = Invoke(methodName, args);
            return typeof(ReturnType) == typeof(AndroidJavaObject) ? (ReturnType)(object)new AndroidJavaObject(call) : default;
        }

        public FieldType GetStatic<FieldType>(string fieldName) => statics.TryGetValue($"{name}.{fieldName}", out object value) ? (FieldType)value : default;

        public void SetStatic<FieldType>(string fieldName, FieldType val) => statics[$"{name}.{fieldName}"] = val;

        public void Dispose() { }

        string Invoke(string methodName, object[] args)
        {
            string call = $"{name}.{methodName}({string.Join(", ", args)})";
            calls.Add(call);
            Console.WriteLine($"[Java] {call}");
            return call;
        }

        // The player runs in an activity: UnityPlayer.currentActivity names it.
        internal static void Reset()
        {
            calls.Clear();
            statics.Clear();
            statics["com.unity3d.player.UnityPlayer.currentActivity"] = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
