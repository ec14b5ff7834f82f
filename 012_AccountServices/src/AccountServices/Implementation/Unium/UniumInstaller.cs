/*
 * A MonoInstaller that holds a serialized UniumComponent prefab reference. Its InstallBindings
 * adds nothing to the container.
 */
using TalreLin.Core.Utils;
using UniRx;
using Zenject;

namespace TalreLin.AccountServices.Unium
{
    using AccountServices.Installers;
    using UnityEngine;

    public class UniumInstaller : MonoInstaller
    {
        [SerializeField] private UniumComponent uniumPrefab;

        public override void InstallBindings()
        {
        }
    }
}
