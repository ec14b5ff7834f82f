/*
 * Keeps student records in memory instead of calling a server. The first GetUserInfo creates the
 * current student under a random GUID with the name "Student", and UpdateStudent stores any
 * student by its id. Both methods return new copies, so edits to a returned object never reach the
 * stored record. The constructor takes the same arguments as the HTTP service but uses neither of
 * them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UserBackend.Student;
using VALROVIA.Persistence;

namespace VALROVIA.Backend.UserBackend.Stubs
{
    /// <summary>
    /// The student service in memory: the current student is made up on first use; updates are kept.
    /// </summary>
    public class UserStudentService : IUserService<UserStudentInfo>, IStudentService
    {
        private readonly Dictionary<string, UserStudentInfo> students = new Dictionary<string, UserStudentInfo>();
        private readonly string currentStudentId = Guid.NewGuid().ToString();

        public UserStudentService(string host, ISerializor<string> serializor)
        {
        }

        public UniTask<UserStudentInfo> GetUserInfo(CancellationToken cancellationToken = default)
        {
            if (!students.TryGetValue(currentStudentId, out var student))
                students[currentStudentId] = student = new UserStudentInfo(currentStudentId, "Student");
            return UniTask.FromResult(new UserStudentInfo(student.Id, student.UserName));
        }

        public UniTask<UserStudentInfo> UpdateStudent(UserStudentInfo student, CancellationToken cancellationToken = default)
        {
            // Stores a copy, so later changes to the caller's object don't leak in; updating the
            // current id changes what GetUserInfo returns next.
            students[student.Id] = new UserStudentInfo(student.Id, student.UserName);
            return UniTask.FromResult(new UserStudentInfo(student.Id, student.UserName));
        }
    }
}
