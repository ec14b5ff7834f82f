/*
 * Emulates the backend's class endpoints on the shared IBackendStub: classes live in Groups, and
 * membership lives in Members, keyed by group id. Every call first passes the network stub and
 * then the authenticator stub, and every class it returns is a fresh copy. Joining needs only the
 * code; adding a student needs the current user to already be a member of the class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.UserBackend.Testing;

namespace VALROVIA.Backend.UserBackend
{
    public class GroupServiceStub : IGroupService
    {
        private readonly IBackendStub backend;
        private readonly IAuthenticatorStub authenticator;
        private readonly INetworkStub network;

        public GroupServiceStub(IBackendStub backend, IAuthenticatorStub authenticator, INetworkStub network)
        {
            this.backend = backend;
            this.authenticator = authenticator;
            this.network = network;
        }

        public async UniTask<GroupInfo> JoinGroup(string code, CancellationToken cancellationToken = default)
        {
            await network.Transfer(cancellationToken);
            authenticator.Authenticate();
            // Takes the first class with a matching code, so with duplicate codes the earliest in
            // Groups wins; no match gives 404.
            var group = backend.Groups.FirstOrDefault(g => g.Code == code)
                ?? throw new BackendException(HttpStatusCode.NotFound, $"No class has the code {code}");
            // The set makes joining twice harmless; a null CurrentUserId is added as a null
            // member.
            MembersOf(group.Id).Add(backend.CurrentUserId);
            return Copy(group);
        }

        public async UniTask<GroupInfo[]> GetGroupsInfo(CancellationToken cancellationToken = default)
        {
            await network.Transfer(cancellationToken);
            authenticator.Authenticate();
            // MembersOf creates empty entries for classes nobody has joined, so listing also fills
            // Members.
            return backend.Groups.Where(g => MembersOf(g.Id).Contains(backend.CurrentUserId)).Select(Copy).ToArray();
        }

        public async UniTask<GroupInfo> AddStudentToGroup(string studentId, string groupId, CancellationToken cancellationToken = default)
        {
            await network.Transfer(cancellationToken);
            authenticator.Authenticate();
            var group = backend.Groups.FirstOrDefault(g => g.Id == groupId)
                ?? throw new BackendException(HttpStatusCode.NotFound, $"No class has the id {groupId}");
            var members = MembersOf(groupId);
            // Membership is the only permission rule: any member may add someone, and a non-member
            // gets 403 even if the class exists.
            if (!members.Contains(backend.CurrentUserId))
                throw new BackendException(HttpStatusCode.Forbidden, $"{backend.CurrentUserId} is not in the class {groupId}");
            members.Add(studentId);
            return Copy(group);
        }

        /// <summary>
        /// Returns the live set for a group, creating and storing an empty one the first time, so
        /// callers can add to it directly.
        /// </summary>
        private HashSet<string> MembersOf(string groupId)
        {
            if (!backend.Members.TryGetValue(groupId, out var members))
                backend.Members[groupId] = members = new HashSet<string>();
            return members;
        }

        /// <summary>
        /// Callers get copies, so changing a returned class leaves Groups untouched.
        /// </summary>
        private static GroupInfo Copy(GroupInfo group) => new GroupInfo { Id = group.Id, Name = group.Name, Code = group.Code };
    }
}
