/*
 * Adds no bindings of its own; Install asserts that IUserPlaySessionManager is bound.
 */
using TalreLin.AccountServices.UserSession;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    public class UserPlaySessionScriptableInstaller : StandaloneScriptableInstaller<IUserPlaySessionManager>
    {
     
    }
}
