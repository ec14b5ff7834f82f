using System;

namespace TellaRel.Service
{
    /// <summary>
    /// Logs a long text in pieces, as device consoles cut long lines.
    /// </summary>
    public static class LogSplitUtility
    {
        private const int MaxLength = 1000;

        public static void Log(string text, Action<object> log)
        {
            if (string.IsNullOrEmpty(text))
            {
                log(text);
                return;
            }

            for (var start = 0; start < text.Length; start += MaxLength)
            {
                log(text.Substring(start, Math.Min(MaxLength, text.Length - start)));
            }
        }
    }
}
