// Stand-in for Unity's CrashReportHandler (part of the Unity engine stand-in): the metadata a crash report would carry, kept in memory.
using System.Collections.Generic;

namespace UnityEngine.CrashReportHandler
{
    public static class CrashReportHandler
    {
        static readonly Dictionary<string, string> metadata = new();

        public static void SetUserMetadata(string key, string value)
        {
            if (value == null) metadata.Remove(key);
            else metadata[key] = value;
        }

        public static string GetUserMetadata(string key) => metadata.TryGetValue(key, out string value) ? value : null;
    }
}
