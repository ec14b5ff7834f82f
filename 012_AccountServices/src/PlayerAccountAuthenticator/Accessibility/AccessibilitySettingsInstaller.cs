/*
 * Scriptable installer asset that binds its serialized AccessibilitySettings object as the single
 * IAccessibilitySettings, which AccessibilitySettingMenuViewSwitcher optionally injects to decide
 * whether it stays active.
 */
using UnityEngine;
using TalreLin.Accessibility;
using Zenject;
using TalreLin.AccountServices.Installers;

namespace TalreLin.AccountServices.Accessibility
{

    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create AccessibilitySettingsInstaller", fileName = "AccessibilitySettingsInstaller")]
    public class AccessibilitySettingsInstaller : StandaloneScriptableInstaller<IAccessibilitySettings>
    {
        #pragma warning disable 0649
        [SerializeField] private AccessibilitySettings accessibilitySettings;
        #pragma warning restore 0649

        public override void InstallBindings()
        {
            // FromInstance hands out this serialized object itself, so edits made to the asset are
            // what consumers read.
            Container.Bind<IAccessibilitySettings>().FromInstance(accessibilitySettings).AsSingle();
        }
    }
}
