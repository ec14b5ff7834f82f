/*
 * Reads the teacher that the current authorization belongs to from /teachers/me; unlike the
 * student service, it offers no update.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Persistence;

namespace VALROVIA.Backend.UserBackend
{
    public class UserTeacherService : BackendService, IUserService<UserTeacherInfo>
    {
        public UserTeacherService(string host, ISerializor<string> serializor) : base(host, serializor)
        {
        }

        public UniTask<UserTeacherInfo> GetUserInfo(CancellationToken cancellationToken = default)
        {
            return Send<UserTeacherInfo>("GET", "/teachers/me", null, cancellationToken);
        }
    }
}
