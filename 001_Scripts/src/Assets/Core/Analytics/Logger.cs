/*
 * Formats a message with its arguments and writes the result to the Unity console.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Analytics
{
    public class Logger
    {

        public void Debug(string s, params object[] _Args)
        {
            UnityEngine.Debug.Log(string.Format(s, _Args));
        }
    }
}
