/*
 * Gives access to a Unity VideoPlayer, along with handler types for its events and errors.
 */
using UnityEngine.Video;

namespace TellaRel.Video
{
    public delegate void VideoPlayerEventHandler(VideoPlayer source);

    public delegate void VideoPlayerErrorEventHandler(VideoPlayer source, string message);

    public interface IVideoPlayerComponent
    {
        VideoPlayer VideoPlayer { get; }
    }
}
