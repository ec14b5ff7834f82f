using System.Collections.Generic;

namespace VALROVIA.Backend.UserBackend.Testing
{
    /// <summary>
    /// The state the backend stubs share: who is logged in, the classes and their members, the claims per user.
    /// </summary>
    public interface IBackendStub
    {
        string CurrentUserId { get; set; }

        List<GroupInfo> Groups { get; }

        /// <summary>Group id → the ids of its members (its teacher and its students).</summary>
        Dictionary<string, HashSet<string>> Members { get; }

        /// <summary>User id → its claims.</summary>
        Dictionary<string, List<ClaimInfo>> Claims { get; }
    }
}
