/*
 * Starts a profile session. It destroys any existing ProfileContextManager GameObject, then loads
 * firsTimeScene on the first run and otherTimeScene on later runs.
 */
using System;
using System.Threading;

using Cysharp.Threading.Tasks;

using TalreLin.Commands;
using TalreLin.SceneFieldUtility;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.BigNumbers.App.Services.TalreLinAccount
{
    [CreateAssetMenu(menuName = "TalreLin/BigNumbers/Create ProfileSessionStartCommand", fileName = "ProfileSessionStartCommand", order = 0)]
    public class ProfileSessionStartCommand : CommandScriptableObject
    {
        /// <summary>
        /// Counts runs on this asset instance in memory only, since the field is not serialized.
        /// The count goes up only after the scene load completes.
        /// </summary>
        int count = 0;

        [SerializeField] SceneField firsTimeScene;
        [SerializeField] SceneField otherTimeScene;

        public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
        {
            if (ProfileContextManager.Instance)
            {
                Destroy(ProfileContextManager.Instance.gameObject);
            }

            if (count == 0)
            {
                await SceneManager.LoadSceneAsync(firsTimeScene).ToUniTask();
            }
            else
            {
                await SceneManager.LoadSceneAsync(otherTimeScene).ToUniTask();
            }

            count++;
        }
    }
}
