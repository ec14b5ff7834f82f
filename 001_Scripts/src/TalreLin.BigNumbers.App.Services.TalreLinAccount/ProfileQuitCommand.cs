/*
 * Leaves the profile. It destroys the ProfileContextManager's GameObject, then loads MainMenu when
 * the login controller reports a logged-in user, otherwise ScLoginAccess. It loads in Single mode,
 * so every open scene is replaced.
 */
using System;
using System.Threading;

using Cysharp.Threading.Tasks;

using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.Commands;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.BigNumbers.App.Services.TalreLinAccount
{
    [CreateAssetMenu(menuName = "TalreLin/BigNumbers/Create ProfileQuitCommand", fileName = "ProfileQuitCommand", order = 0)]
    public class ProfileQuitCommand : CommandScriptableObject
    {
        [global::Zenject.Inject] VALROVIA.LoginAccess.ILoginAccessController loginAccess;
        public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
        {
            Destroy(ProfileContextManager.Instance.gameObject);

            await SceneManager.LoadSceneAsync(loginAccess.LoggedIn ? "MainMenu" : "ScLoginAccess",
                LoadSceneMode.Single);
        }
    }
}
