/*
 * Declares IProfileSessionManager as its component type and overrides nothing, so Install's final
 * assertion checks a binding made elsewhere.
 */
using Ralvania.Profiles.Session;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create ProfileSessionScriptableInstaller", fileName = "ProfileSessionScriptableInstaller")]
    public class ProfileSessionManagerScriptableInstaller : StandaloneScriptableInstaller<IProfileSessionManager>
    {
     
    }
}
