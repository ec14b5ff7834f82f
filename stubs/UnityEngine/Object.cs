// Stand-in for Unity's Object, GameObject and ScriptableObject (part of the Unity engine stand-in).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;

        /// <summary>
        /// IDs count up from 1, so every one here is positive, whereas Unity gives objects created
        /// at run time negative IDs.
        /// </summary>
        readonly int instanceId = ++nextInstanceId;
        internal bool destroyed;
        internal bool destroying;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => instanceId;

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => instanceId;

        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DestroyObject(Object obj) => Destroy(obj);

        public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent);

        /// <summary>
        /// worldPositionStays is not passed on, so both values give the same result, whereas in
        /// Unity true keeps the clone's world pose and false keeps its local one.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Engine.Instantiate(original, parent);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = (T)Engine.Instantiate(original, parent);
            Transform transform = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (transform != null)
            {
                transform.position = position;
                transform.rotation = rotation;
            }
            return clone;
        }

        public static Object Instantiate(Object original) => Engine.Instantiate(original, null);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type) =>
            Engine.SceneObjects()
                .Where(go => go.activeInHierarchy)
                .SelectMany<GameObject, Object>(go => type == typeof(GameObject) ? new Object[] { go } : go.components.Where(c => type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)))
                .Where(o => o && !o.destroying)
                .ToArray();
    }

    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal SceneData sceneData;
        internal bool isAsset;
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.BuildingAsset;
            sceneData = isAsset ? null : Engine.SceneForNewObjects;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.Attach(this);
            this.components.Add(transform);
            Engine.Register(this);
            foreach (Type type in components.Where(t => t != typeof(Transform) && t != typeof(RectTransform))) AddComponent(type);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Scene scene => new Scene(sceneData);

        /// <summary>
        /// This is a plain string comparison, and the tag setter takes any text, whereas Unity
        /// reports an error for a tag that is not defined in the project.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasActive = activeInHierarchy;
            active = value;
            Engine.ActivationChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform = transform.ReplaceWith(new RectTransform());
                return transform;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null) AddComponent(required);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            FieldSerializer.FillDefaults(component);
            component.Attach(this);
            components.Add(component);
            Engine.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => (c as Object));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => c && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.OfType<T>().Where(c => (c as Object)).ToArray();

        public Component[] GetComponents(Type type) => components.Where(c => c && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.SelfAndDescendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents<T>())
                .ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found && (found as Object)) return found;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject root in Engine.SceneObjects().Where(go => go.transform.parent == null && go.activeInHierarchy))
            {
                if (root.name != path[0]) continue;
                Transform found = path.Length == 1 ? root.transform : root.transform.Find(string.Join("/", path.Skip(1)));
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            if (path.Length == 1) return Engine.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
            // As in Unity, a path with no leading '/' may begin below the roots.
            if (name.StartsWith("/")) return null;
            return Engine.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && EndsWith(go.transform, path));
        }

        static bool EndsWith(Transform transform, string[] path)
        {
            for (int i = path.Length - 1; i >= 0; i--, transform = transform.parent)
            {
                if (transform == null || transform.name != path[i]) return false;
            }
            return true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => Wake(CreateUnawoken(type));

        internal static ScriptableObject CreateUnawoken(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            FieldSerializer.FillDefaults(instance);
            return instance;
        }

        internal static ScriptableObject Wake(ScriptableObject instance)
        {
            Engine.Message(instance, "Awake");
            Engine.Message(instance, "OnEnable");
            return instance;
        }
    }

    /// <summary>Thrown for a reference to an object that is missing, e.g. an empty field the code needs.</summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
