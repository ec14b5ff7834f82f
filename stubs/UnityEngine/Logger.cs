// Stand-in for Unity's ILogger and Debug.unityLogger (part of the Unity engine stand-in): it writes through Debug.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Each log type goes to its Debug call; Unity's ILogger has many more members.
    /// </summary>
    public interface ILogger
    {
        void Log(LogType logType, object message);
        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        public void Log(LogType logType, object message)
        {
            switch (logType)
            {
                case LogType.Error: Debug.LogError(message); break;
                case LogType.Assert: Debug.LogAssertion(message); break;
                case LogType.Warning: Debug.LogWarning(message); break;
                case LogType.Exception: Debug.LogException(message as Exception ?? new Exception(message?.ToString())); break;
                default: Debug.Log(message); break;
            }
        }

        public void LogException(Exception exception) => Debug.LogException(exception);
    }
}
