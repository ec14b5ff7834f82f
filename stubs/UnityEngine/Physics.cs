// Stand-in for Unity's 3D physics queries (part of the Unity engine stand-in): a ray hits the world-space bounds of
// the enabled colliders of active objects, on the layers of the mask. Rigidbodies fall under gravity; nothing collides.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

        public Vector3 GetPoint(float distance) => origin + m_Direction * distance;

        public override string ToString() => $"Origin: {origin}, Dir: {m_Direction}";
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.GetComponentInParent<Rigidbody>();
    }

    /// <summary>The layers of the project's tag manager: Unity's built-in ones, then the game's own.</summary>
    public struct LayerMask
    {
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Puzzle", "Ground", "Load",
        };

        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(names, layerName);

        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";

        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        internal static void Reset() => gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray) => Raycast(ray, out _, float.PositiveInfinity, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, float maxDistance) => Raycast(ray, out _, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        /// <summary>Every hit along the ray, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider collider in Colliders())
            {
                if ((layerMask & 1 << collider.gameObject.layer) == 0) continue;
                if (collider.bounds.IntersectRay(ray, out float distance) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = collider, distance = distance, point = ray.GetPoint(distance) });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static IEnumerable<Collider> Colliders() =>
            Engine.SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Collider>()).Where(c => c.enabled);

        // Bodies that are not kinematic fall under gravity at each fixed step.
        internal static void Simulate(float step)
        {
            foreach (Rigidbody body in Engine.SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Rigidbody>()).ToList())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * step;
                body.transform.position += body.velocity * step;
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        [field: SerializeField] public bool isKinematic { get; set; }
        [field: SerializeField] public bool useGravity { get; set; } = true;
        [field: SerializeField] public float mass { get; set; } = 1f;

        public void AddForce(Vector3 force) => velocity += force / mass * Time.fixedDeltaTime;
    }

    /// <summary>A capsule along the local axis of its direction (0 = x, 1 = y, 2 = z).</summary>
    public class CapsuleCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        [field: SerializeField] public float height { get; set; } = 2f;
        [field: SerializeField] public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one * (2f * radius);
                size[direction] = Mathf.Max(height, 2f * radius);
                return WorldBounds(center, size);
            }
        }
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        public override Bounds bounds => WorldBounds(center, Vector3.one * (2f * radius));
    }

    /// <summary>Meshes are not kept: the collider is the unit cube of its mesh's local space.</summary>
    public class MeshCollider : Collider
    {
        [field: SerializeField] public bool convex { get; set; }
    }
}
