/*
 * Scriptable installer asset that binds its serialized AppCatalogSettings object as a single
 * instance, under both IAppCatalogSettings and its concrete type.
 */
using UnityEngine;
using TalreLin.AccountServices.Installers;

namespace TalreLin.AccountServices.AppCatalog
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create AppCatalogInstaller", fileName = "AppCatalogInstaller")]
    public class AppCatalogSettingsInstaller : StandaloneScriptableInstaller<IAppCatalogSettings>
    {
        [SerializeField] public AppCatalogSettings settings;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<AppCatalogSettings>()
                .FromInstance(settings)
                .AsSingle();
        }
    }
}
