using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;

namespace TalreLin.AccountServices.UserSession
{
    /// <summary>
    /// Starts and quits the play session of the user who logged in: a student plays their profile,
    /// the other users go to the profiles' menu.
    /// </summary>
    public class UserPlaySessionManager : IUserPlaySessionManager
    {
        private readonly UserTypeManager userTypeManager;
        private readonly UserStudentPlaySessionManager studentPlaySessionManager;
        private readonly UserTeacherPlaySessionManager teacherPlaySessionManager;

        public UserPlaySessionManager(UserTypeManager userTypeManager, UserStudentPlaySessionManager studentPlaySessionManager, UserTeacherPlaySessionManager teacherPlaySessionManager)
        {
            this.userTypeManager = userTypeManager;
            this.studentPlaySessionManager = studentPlaySessionManager;
            this.teacherPlaySessionManager = teacherPlaySessionManager;
        }

        private IUserPlaySessionManager Current =>
            userTypeManager.UserType == UserType.Student || userTypeManager.UserType == UserType.None
                ? (IUserPlaySessionManager)studentPlaySessionManager
                : teacherPlaySessionManager;

        public UniTask Start() => Current.Start();

        public UniTask Quit() => Current.Quit();
    }
}
