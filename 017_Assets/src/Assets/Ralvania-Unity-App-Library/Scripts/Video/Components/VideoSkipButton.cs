/*
 * Relays clicks on a UI button as an OnSkipped event carrying the VideoPlayer. The click listener
 * is attached in OnEnable and removed in OnDisable, so toggling the component does not stack
 * duplicate listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace TellaRel.Video
{
    public class VideoSkipButton : MonoBehaviour, IVideoPlayerComponent
    {
        [SerializeField] private VideoPlayer videoPlayer = default;
        
        [SerializeField] private Button skipButton = default;

        public VideoPlayer VideoPlayer => videoPlayer;

        public event VideoPlayerEventHandler OnSkipped;
        
        private void OnEnable()
        {
            skipButton.onClick.AddListener(OnClickHandler);
        }

        private void OnClickHandler()
        {
            OnSkipped?.Invoke(videoPlayer);
        }

        private void OnDisable()
        {
            skipButton.onClick.RemoveListener(OnClickHandler);
        }

        /// <summary>
        /// Shows or hides the whole button GameObject, not just its graphic.
        /// </summary>
        public void SetVisible(bool visible)
        {
            skipButton.gameObject.SetActive(visible);
        }
    }
}
