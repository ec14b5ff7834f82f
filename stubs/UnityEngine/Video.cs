// Stand-in for Unity's VideoPlayer (part of the Unity engine stand-in). Video is a blank placeholder: nothing is decoded
// or drawn. A playing video's time runs with the simulated time; it ends after the clip's length, or a local MP4 file's
// (from its movie header; a remote URL's video, whose length nobody knows without decoding it, lasts no time), and a missing
// local file raises an error, as Unity's would.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using System.Threading;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }

    public enum VideoSource { VideoClip, Url }

    public class VideoClip : Object
    {
        public uint width { get; set; }
        public uint height { get; set; }
        public double length { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        VideoClip m_Clip;
        string m_Url = "";
        double m_UrlLength;
        double startTime;
        bool playing;
        int playId;

        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public VideoSource source { get; private set; }
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isPlaying => playing;
        public double length => source == VideoSource.VideoClip ? m_Clip?.length ?? 0 : m_UrlLength;

        public double time
        {
            get => playing ? Math.Min(Time.time - startTime, length) : 0;
            set => startTime = Time.time - value;
        }

        public VideoClip clip
        {
            get => m_Clip;
            set
            {
                m_Clip = value;
                source = VideoSource.VideoClip;
            }
        }

        public string url
        {
            get => m_Url;
            set
            {
                m_Url = value ?? "";
                source = VideoSource.Url;
            }
        }

        public void Play()
        {
            if (playing) return;
            Uri.TryCreate(m_Url, UriKind.Absolute, out Uri uri);
            bool missing = source == VideoSource.VideoClip ? m_Clip == null : uri == null || (uri.IsFile && !File.Exists(uri.LocalPath));
            if (missing)
            {
                errorReceived?.Invoke(this, source == VideoSource.Url ? $"Cannot read file {m_Url}" : "No clip to play");
                return;
            }
            m_UrlLength = source == VideoSource.Url && uri.IsFile ? Mp4Length(File.ReadAllBytes(uri.LocalPath)) : 0;
            playing = true;
            startTime = Time.time;
            int id = ++playId;
            started?.Invoke(this);
            WatchEnd(id);
        }

        public void Stop()
        {
            playing = false;
            playId++;
        }

        public void Pause() => Stop();

        /// <summary>Moves to the next frame: at the end of the video, it ends.</summary>
        public void StepForward()
        {
            if (playing) startTime = Time.time - length;
        }

        // The duration over the time scale in the movie header ("mvhd", version 0); no header, no length.
        static double Mp4Length(byte[] mp4)
        {
            int at = Encoding.ASCII.GetString(mp4).IndexOf("mvhd", StringComparison.Ordinal);
            return at < 0 ? 0 : (double)BinaryPrimitives.ReadUInt32BigEndian(mp4.AsSpan(at + 20)) / BinaryPrimitives.ReadUInt32BigEndian(mp4.AsSpan(at + 16));
        }

        // Looks once a frame, on the main thread, for the end of the video.
        void WatchEnd(int id)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context == null) return;
            context.Post(_ =>
            {
                if (id != playId || !playing || !this) return;
                if (Time.time - startTime < length)
                {
                    WatchEnd(id);
                    return;
                }
                playing = false;
                loopPointReached?.Invoke(this);
            }, null);
        }
    }
}
