/*
 * Reads named values from the query of Application.absoluteURL, and formats the version with the
 * platform, e.g. 1.4 (Android).
 */
using System;
using System.Linq;
using UnityEngine;

namespace TalreLin.Analytics
{
    // The launch parameters are the query of the deep link the application was opened with.
    public static class AppInfoUtility
    {
        public static string GetFullVersion()
        {
            return $"{Application.version} ({Application.platform})";
        }

        public static bool IsLaunchParameterPresent(string name)
        {
            return GetLaunchParameters().Any(parameter => parameter.name == name);
        }

        public static string ExtractLaunchParameter(string name)
        {
            // With no match FirstOrDefault yields a default tuple, so the result is null; a name
            // without '=' gives an empty string.
            return GetLaunchParameters().FirstOrDefault(parameter => parameter.name == name).value;
        }

        private static (string name, string value)[] GetLaunchParameters()
        {
            var url = Application.absoluteURL ?? string.Empty;
            var queryStart = url.IndexOf('?');

            // No URL, or no '?' in it, gives no parameters.
            if (queryStart < 0)
                return Array.Empty<(string, string)>();

            var query = url.Substring(queryStart + 1);
            var fragmentStart = query.IndexOf('#');

            if (fragmentStart >= 0)
                query = query.Substring(0, fragmentStart);

            return query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Select(pair => (Uri.UnescapeDataString(pair[0]), pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : string.Empty))
                .ToArray();
        }
    }
}
