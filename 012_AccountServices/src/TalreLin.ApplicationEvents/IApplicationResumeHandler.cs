/*
 * Called when the application becomes active again, with how long it was inactive.
 */
using System;

namespace TalreLin.ApplicationEvents
{
    public interface IApplicationResumeHandler : IApplicationEventHandler
    {
        void OnApplicationResume(TimeSpan inactivity);
    }
}
