using TalreLin.AccountServices.UserSession;
using UnityEngine;

namespace TalreLin.AccountServices.Installers
{
    /// <summary>
    /// Installs the play session of the user who logged in: the student's profile, or the teacher's profiles menu.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create UserPlaySessionManagerScriptableInstaller", fileName = "UserPlaySessionManagerScriptableInstaller")]
    public class UserPlaySessionManagerScriptableInstaller : UserPlaySessionScriptableInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<UserStudentPlaySessionManager>().AsSingle();
            Container.Bind<UserTeacherPlaySessionManager>().AsSingle();
            Container.BindInterfacesTo<UserPlaySessionManager>().AsSingle();
        }
    }
}
