// Stand-in for Unity's art and audio (part of the Unity engine stand-in): blank placeholders. Nothing is drawn and no
// sound is heard; a clip keeps its length and a source plays it for that long in the simulated time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit => 100f;

        /// <summary>The sprite's box in its local space, in world units.</summary>
        public Bounds bounds => new((rect.size * 0.5f - pivot) / pixelsPerUnit, rect.size / pixelsPerUnit);

        /// <summary>The pivot is given relative to the rect (0..1) and kept in pixels, as Unity does.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size) };
    }

    public class Font : Object
    {
        public Material material { get; set; }
    }

    public enum AudioType { MPEG = 13 }

    public class AudioClip : Object
    {
        float clipLength;

        public float length => clipLength;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, clipLength = (float)lengthSamples / frequency };

        /// <summary>A clip as long as the samples of WAV data (canonical 44-byte header); the samples are not kept.</summary>
        internal static AudioClip FromWav(byte[] wav)
        {
            int channels = BitConverter.ToInt16(wav, 22), frequency = BitConverter.ToInt32(wav, 24), sampleBytes = BitConverter.ToInt16(wav, 34) / 8;
            return Create("", BitConverter.ToInt32(wav, 40) / (channels * sampleBytes), channels, frequency, false);
        }
    }

    public class AudioSource : Behaviour
    {
        float startTime = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        public bool isPlaying => clip != null && (loop ? startTime > float.NegativeInfinity : Time.time < startTime + clip.length);

        /// <summary>The playing position in the clip, in seconds.</summary>
        public float time
        {
            get => clip == null || startTime == float.NegativeInfinity ? 0f : loop && clip.length > 0f ? (Time.time - startTime) % clip.length : Mathf.Min(Time.time - startTime, clip.length);
            set => startTime = Time.time - value;
        }

        public void Play() => startTime = Time.time;

        public void Stop() => startTime = float.NegativeInfinity;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var gameObject = new GameObject("One shot audio");
            gameObject.transform.position = position;
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(gameObject, clip.length);
        }
    }

    /// <summary>Emits nothing: it keeps its settings and plays (from its creation when it plays on awake) for its duration
    /// and its particles' lifetime, or until stopped when it loops.</summary>
    public class ParticleSystem : Component
    {
        float createdTime;
        float? startTime;

        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public bool loop { get; set; } = true;
        [field: SerializeField] public float duration { get; set; } = 5f;
        [field: SerializeField] public float startLifetime { get; set; } = 5f;
        [field: SerializeField] public Color startColor { get; set; } = Color.white;

        public bool isPlaying
        {
            get
            {
                float start = startTime ?? (playOnAwake ? createdTime : float.NegativeInfinity);
                return start > float.NegativeInfinity && (loop || Time.time < start + duration + startLifetime);
            }
        }

        public bool isStopped => !isPlaying;

        internal override void Attach(GameObject gameObject)
        {
            base.Attach(gameObject);
            createdTime = Time.time;
        }

        public void Play() => startTime = Time.time;

        public void Play(bool withChildren)
        {
            Play();
            if (withChildren) foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>()) child.Play();
        }

        public void Stop() => startTime = float.NegativeInfinity;

        public void Stop(bool withChildren)
        {
            Stop();
            if (withChildren) foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>()) child.Stop();
        }

        public void Clear() { }
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;

        // Every camera made, so that main (asked for many times a frame) looks at the cameras only, not at every object.
        static readonly List<Camera> cameras = new();

        Camera() => cameras.Add(this);

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => !c);
                return cameras.FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
            }
        }

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float aspect => (float)Screen.width / Screen.height;
        [field: SerializeField] public bool orthographic { get; set; }
        [field: SerializeField] public float fieldOfView { get; set; } = 60f;
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
        [field: SerializeField] public float farClipPlane { get; set; } = 1000f;
        [field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // Half the view's height at a distance along the view: fixed for an orthographic camera, growing for a perspective one.
        float HalfHeight(float depth) => orthographic ? m_OrthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>A screen point (pixels; z = distance along the view) to the world, through the camera's transform.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * halfHeight * aspect, (position.y / Screen.height * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeight(local.z);
            if (halfHeight == 0f) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, local.z);
            return new Vector3((local.x / (halfHeight * aspect) + 1f) * 0.5f * Screen.width, (local.y / halfHeight + 1f) * 0.5f * Screen.height, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new(position.x / Screen.width, position.y / Screen.height, position.z);

        public Vector3 ViewportToScreenPoint(Vector3 position) => new(position.x * Screen.width, position.y * Screen.height, position.z);

        public Vector3 WorldToViewportPoint(Vector3 position) => ScreenToViewportPoint(WorldToScreenPoint(position));

        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(ViewportToScreenPoint(position));

        /// <summary>From the near plane through the screen point: along the view for an orthographic camera, from the eye otherwise.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }
}
