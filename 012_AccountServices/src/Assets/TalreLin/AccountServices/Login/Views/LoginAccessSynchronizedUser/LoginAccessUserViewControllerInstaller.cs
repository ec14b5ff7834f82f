/*
 * Chooses which user view controller is bound, based on the injected login mode. In full login
 * mode the synchronized variant is bound, and in teacher-only mode the plain one is bound. Each is
 * bound as a single instance under its interfaces.
 */
using TalreLin.AccountServices.Installers;
using Zenject;
using UnityEngine;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Binds <see cref="LoginAccessUserViewController"/> or <see cref="LoginAccessSynchronizedUserViewController"/> to Zenject based on flow type.
    /// </summary>
    public class LoginAccessUserViewControllerInstaller : MonoInstaller
    {
        [SerializeField] private LoginAccessMode fullLogin;
        [SerializeField] private LoginAccessMode teacherOnly;
        [Inject] private LoginAccessMode loginAccessMode;

        ///<inheritdoc />
        public override void InstallBindings()
        {
            // The modes are compared by reference against the two serialized assets. If neither
            // matches, no controller is bound.
            if (loginAccessMode == fullLogin)
            {
                Container.BindInterfacesTo<LoginAccessSynchronizedUserViewController>().AsSingle();
            }
            else if (loginAccessMode == teacherOnly)
            {
                Container.BindInterfacesTo<LoginAccessUserViewController>().AsSingle();
            }
        }
    }
}
