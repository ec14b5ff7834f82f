/*
 * Calls the backend's class endpoints through BackendService.Send: join a class by code, list the
 * current user's classes, and add a student to a class. Each call returns the class as the backend
 * sends it back.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Persistence;

namespace VALROVIA.Backend.UserBackend
{
    public class GroupService : BackendService, IGroupService
    {
        /// <summary>
        /// Serialized as the request body, so its field name becomes the JSON key: {"code": code}.
        /// </summary>
        [Serializable]
        private class JoinRequest
        {
            public string code;
        }

        /// <summary>
        /// Sent as {"studentId": studentId}; the class is named in the path instead.
        /// </summary>
        [Serializable]
        private class AddStudentRequest
        {
            public string studentId;
        }

        public GroupService(string host, ISerializor<string> serializor) : base(host, serializor)
        {
        }

        public UniTask<GroupInfo> JoinGroup(string code, CancellationToken cancellationToken = default)
        {
            return Send<GroupInfo>("POST", "/groups/join", new JoinRequest { code = code }, cancellationToken);
        }

        public UniTask<GroupInfo[]> GetGroupsInfo(CancellationToken cancellationToken = default)
        {
            return Send<GroupInfo[]>("GET", "/groups", null, cancellationToken);
        }

        public UniTask<GroupInfo> AddStudentToGroup(string studentId, string groupId, CancellationToken cancellationToken = default)
        {
            // The group id is escaped into the path so that an id containing a slash still stays
            // one segment.
            return Send<GroupInfo>("POST", "/groups/" + Uri.EscapeDataString(groupId) + "/students", new AddStudentRequest { studentId = studentId }, cancellationToken);
        }
    }
}
