using TalreLin.SceneFieldUtility;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    /// <summary>
    /// How users log in to the app (a full student and teacher login, teachers only, offline...), with the start scene
    /// and the installers that go with it. The asset's name tells the mode.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create LoginAccessMode", fileName = "LoginAccessMode")]
    public class LoginAccessMode : ScriptableObject
    {
        [SerializeField] private bool isPro;
        [SerializeField] private SceneField defaultStartScene;
        [SerializeField] private ScriptableObjectInstaller defaultStartSceneController;
        [SerializeField] private ProfileManagerScriptableInstaller defaultProfileManagerInstaller;

        public bool IsPro => isPro;
        public SceneField DefaultStartScene => defaultStartScene;
        public ScriptableObjectInstaller DefaultStartSceneController => defaultStartSceneController;
        public ProfileManagerScriptableInstaller DefaultProfileManagerInstaller => defaultProfileManagerInstaller;
    }
}
