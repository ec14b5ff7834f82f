/*
 * ScriptableObject installer, creatable from the asset menu, that binds the escape controller as
 * one instance under its interfaces so Zenject ticks it each frame.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.MainMenu.Escape
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create QuitApplicationOnEscapeControllerInstaller", fileName = "QuitApplicationOnEscapeControllerInstaller")]
    public class QuitApplicationOnEscapeControllerInstaller : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<QuitApplicationOnEscapeController>().AsSingle();
        }
    }
}
