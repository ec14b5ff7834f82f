/*
 * Binds one ExplorationMode, seeded from settings.enabled, and then picks the claim controller
 * implementation. With stub set, ExplorationClaimControllerStub receives this same settings
 * object. Otherwise ExplorationClaimController receives claimSettings and resolves its claim
 * service from the container. Both branches bind IExplorationClaimController, which the base class
 * asserts after installation.
 */
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.TeacherAccess.UI;
using System;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.ExplorationMode
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create ExplorationModeScriptableInstaller", fileName = "ExplorationModeScriptableInstaller")]
    public class ExplorationModeScriptableInstaller : StandaloneScriptableInstaller<IExplorationClaimController>
    {
        /// <summary>
        /// Also open to optional injection; Install injects before InstallBindings reads this
        /// field.
        /// </summary>
        [Inject(Optional = true), SerializeField]
        internal Settings settings;

        [SerializeField]
        internal ExplorationClaimController.Settings claimSettings;

        [Serializable]
        public class Settings
        {
            public bool stub;
            public bool enabled;
        }

        public override void InstallBindings()
        {
            var explorationMode = new ExplorationMode()
            {
                Enabled = settings.enabled
            };

            // Every consumer, including either controller, resolves this single instance.
            Container.BindInstance(explorationMode);

            if (settings.stub)
            {
                Container.BindInterfacesTo<ExplorationClaimControllerStub>()
                    .AsSingle()
                    .WithArguments(settings);
            }
            else
            {
                Container.BindInterfacesTo<ExplorationClaimController>()
                    .AsSingle()
                    .WithArguments(claimSettings);
            }
        }
    }
}
