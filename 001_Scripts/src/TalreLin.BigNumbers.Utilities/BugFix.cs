/*
 * Every report is one Debug.LogError line prefixed "BugFix: ". ReportOnce keeps its keys in a
 * static set for the whole run, so a key already seen logs nothing, whatever the message.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.BigNumbers.Utilities
{
    // Reports the states that should never happen, without stopping the game
    public static class BugFix
    {
        private static readonly HashSet<string> m_ReportedKeys = new HashSet<string>();

        public static void Report(string _message)
        {
            Debug.LogError("BugFix: " + _message);
        }

        public static void ReportOnce(string _key, string _message)
        {
            if (m_ReportedKeys.Add(_key))
                Report(_message);
        }

        /// <summary>
        /// Unity's == also treats a destroyed object as null.
        /// </summary>
        public static void FailIfNull(Object _obj, string _message)
        {
            if (_obj == null)
                Report(_message);
        }
    }
}
