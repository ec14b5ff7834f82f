using VALROVIA.Persistence;

namespace VALROVIA.Backend.UserBackend
{
    /// <summary>
    /// The backend's activity reports. Only the 001 AOT linker names it, with no member beyond its constructor.
    /// </summary>
    public class ActivityReportService : BackendService
    {
        public ActivityReportService(string host, ISerializor<string> serializor) : base(host, serializor)
        {
        }
    }
}
