/*
 * Declares a container that accepts ISceneCustomElement descriptions to add.
 */
using UnityEngine;

namespace TalreLin.AccountServices.SceneCustomizer
{
    public interface ISceneCustomizationContainer
    {
        void AddCustomElement(ISceneCustomElement element);
    }
}
