/*
 * Updates a student's info asynchronously, returning a UserStudentInfo, with optional
 * cancellation.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.UserBackend;

namespace UserBackend.Student
{
    public interface IStudentService
    {
        UniTask<UserStudentInfo> UpdateStudent(UserStudentInfo student, CancellationToken cancellationToken = default);
    }
}
