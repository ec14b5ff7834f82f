/*
 * Talks to the backend's student endpoints. GetUserInfo reads the student the authorization
 * belongs to from /students/me, and UpdateStudent PUTs the whole record to /students/{id} and
 * returns the backend's answer.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UserBackend.Student;
using VALROVIA.Persistence;

namespace VALROVIA.Backend.UserBackend
{
    public class UserStudentService : BackendService, IUserService<UserStudentInfo>, IStudentService
    {
        public UserStudentService(string host, ISerializor<string> serializor) : base(host, serializor)
        {
        }

        public UniTask<UserStudentInfo> GetUserInfo(CancellationToken cancellationToken = default)
        {
            return Send<UserStudentInfo>("GET", "/students/me", null, cancellationToken);
        }

        public UniTask<UserStudentInfo> UpdateStudent(UserStudentInfo student, CancellationToken cancellationToken = default)
        {
            // A null Id throws ArgumentNullException here, before any request is sent.
            return Send<UserStudentInfo>("PUT", "/students/" + Uri.EscapeDataString(student.Id), student, cancellationToken);
        }
    }
}
