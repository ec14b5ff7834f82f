/*
 * Builds one AccessibilityManager from the serialized Settings and the scene's
 * UAP_AccessibilityManager, then binds that instance into the Zenject container so components that
 * optionally inject AccessibilityManager receive it.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.Accessibility
{
    public class AccessibilityInstaller : MonoInstaller
    {
        [System.Serializable]
        public class Settings
        {
            public bool useStub;
            public bool isEnabled;
            public bool isReaderEnabled;
            public bool isTouchBlockerEnabled;
            public bool saveEnabledState;
        }

        [InjectOptional] 
        [SerializeField] private Settings settings;
        [SerializeField] private UAP_AccessibilityManager manager;

        public override void InstallBindings()
        {
            // The manager's constructor runs here, during binding, so the UAP plugin is configured
            // before anything resolves it; settings must be assigned, because its fields are read
            // directly.
            Container.BindInstance(
                new AccessibilityManager(
                    manager,
                    settings.useStub,
                    settings.isEnabled,
                    settings.isReaderEnabled,
                    settings.isTouchBlockerEnabled,
                    settings.saveEnabledState
                )
            );
        }
    }
}
