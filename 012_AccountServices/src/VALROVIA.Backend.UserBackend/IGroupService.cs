using System.Threading;
using Cysharp.Threading.Tasks;

namespace VALROVIA.Backend.UserBackend
{
    public interface IGroupService
    {
        /// <summary>Joins the current student to the class with this code.</summary>
        UniTask<GroupInfo> JoinGroup(string code, CancellationToken cancellationToken = default);

        /// <summary>The classes of the current user.</summary>
        UniTask<GroupInfo[]> GetGroupsInfo(CancellationToken cancellationToken = default);

        /// <summary>A teacher adds one of their students to one of their classes.</summary>
        UniTask<GroupInfo> AddStudentToGroup(string studentId, string groupId, CancellationToken cancellationToken = default);
    }
}
