// Stand-in for Unity's art and audio (part of the Unity engine stand-in): blank placeholders. Nothing is drawn and no
// sound is heard; a clip keeps its length and a source plays it for that long in the simulated time.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, rect = rect, pivot = pivot };
    }

    public class Font : Object { }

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
        public bool isPlaying => clip != null && Time.time < startTime + clip.length;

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

    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float aspect => (float)Screen.width / Screen.height;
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
