/*
 * Routes the user info request to the student or the teacher service, according to the user type
 * read anew on each call.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Controllers;
using VALROVIA.Backend.UserBackend;

namespace TalreLin.AccountServices.Login
{
    /// <summary>
    /// Asks the student or the teacher user service, after the type of the user who logs in.
    /// </summary>
    public class UserServiceAdapter : IUserService<IUserInfo>
    {
        private readonly IUserTypeManager userTypeManager;
        private readonly IUserService<UserStudentInfo> studentService;
        private readonly IUserService<UserTeacherInfo> teacherService;

        public UserServiceAdapter(IUserTypeManager userTypeManager, IUserService<UserStudentInfo> studentService, IUserService<UserTeacherInfo> teacherService)
        {
            this.userTypeManager = userTypeManager;
            this.studentService = studentService;
            this.teacherService = teacherService;
        }

        public async UniTask<IUserInfo> GetUserInfo(CancellationToken cancellationToken = default)
        {
            // None counts as a student, so before any type is chosen the student service answers.
            // Every other type goes to the teacher service.
            if (userTypeManager.UserType == UserType.Student || userTypeManager.UserType == UserType.None)
                return await studentService.GetUserInfo(cancellationToken);

            return await teacherService.GetUserInfo(cancellationToken);
        }
    }
}
