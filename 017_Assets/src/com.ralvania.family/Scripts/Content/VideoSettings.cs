/*
 * Serialized video configuration: several size variants, an embedded-video flag and a streaming
 * link. Callers pick the variant whose width/height ratio is closest to a target ratio, then
 * resolve its URL for a language, falling back to the variant's external URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TellaRel.Video
{
    [Serializable]
    public class VideoSettings
    {
        [SerializeField] bool useEmbeddedVideo;
        [SerializeField] private List<VideoSetting> settings;

        [SerializeField] private string httpLiveStreamingLink;

        public bool UseEmbeddedVideo => useEmbeddedVideo;

        public string HttpLiveStreamingLink => httpLiveStreamingLink;

        /// <summary>
        /// Sorts by absolute distance to the given ratio and takes the first. Ties keep list order
        /// because OrderBy is stable, and an empty list makes First throw. Example: ratio 1.5
        /// against 1920x1080 (1.78) and 1024x768 (1.33) gives distances 0.28 and 0.17, so 1024x768
        /// wins.
        /// </summary>
        public VideoSetting GetClosestVideoSettingToRatio(float ratio)
        {
            return settings.OrderBy(s => Math.Abs(ratio - s.Ratio)).First();
        }
    }

    [Serializable]
    public class VideoSetting
    {
        [SerializeField] private string name;
        [SerializeField] private string externalVideoUrl;
        [SerializeField] private string embeddedVideoPath;
        [SerializeField] private int width;
        [SerializeField] private int height;
        [SerializeField] private VideoLocalization[] localizations;
        
        public string Name => name;
        /// <summary>
        /// A zero height gives ratio 0 instead of dividing by zero.
        /// </summary>
        public float Ratio => height == 0 ? 0 : (float) width / height;
        public int Width => width;
        public int Height => height;
        public string ExternalVideoUrl => externalVideoUrl;
        public string EmbeddedVideoPath => embeddedVideoPath;
        /// <summary>
        /// Compares LanguageCode by exact, case-sensitive string equality and uses the first match.
        /// </summary>
        public string GetURLForLanguageCode(string countrycode)
        {
            VideoLocalization localization = localizations
                .Where(x => x.LanguageCode == countrycode)
                .FirstOrDefault();

            if (localization != null)
            {
                return localization.Url;
            }

            return externalVideoUrl;
        }
    }

    [Serializable]
    public class VideoLocalization
    {
        [SerializeField] private string languageCode;
        [SerializeField] private string url;

        public string LanguageCode => languageCode;
        public string Url => url;
    }
}
