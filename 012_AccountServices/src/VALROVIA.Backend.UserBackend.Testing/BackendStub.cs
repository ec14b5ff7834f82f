/*
 * Shared state for the stub services in plain collections that they read and change in place;
 * everything starts empty and CurrentUserId starts null.
 */
using System.Collections.Generic;

namespace VALROVIA.Backend.UserBackend.Testing
{
    public class BackendStub : IBackendStub
    {
        public string CurrentUserId { get; set; }

        public List<GroupInfo> Groups { get; } = new List<GroupInfo>();

        public Dictionary<string, HashSet<string>> Members { get; } = new Dictionary<string, HashSet<string>>();

        public Dictionary<string, List<ClaimInfo>> Claims { get; } = new Dictionary<string, List<ClaimInfo>>();
    }
}
