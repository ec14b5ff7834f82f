/*
 * Opens the game settings menu. It destroys any existing ProfileContextManager GameObject, then
 * loads sceneName with the serialized parameters. Left at their defaults, those parameters mean
 * LoadSceneMode.Single, which replaces every open scene.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

using TalreLin.Commands;
using TalreLin.SceneFieldUtility;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.BigNumbers.App.Services.TellaRel.Commands
{
	/// <summary>
	///		Command which loads the game settings menu
	/// </summary>
	public class LoadGameSettingsMenuCommand : CommandScriptableObject
	{
		[SerializeField] private string sceneName = "TellaRelGameMenu";
		[SerializeField] private LoadSceneParameters parameters;

		public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
		{
			if (ProfileContextManager.Instance)
			{
				Destroy(ProfileContextManager.Instance.gameObject);
			}

			await SceneManager.LoadSceneAsync(sceneName, parameters).ToUniTask();
		}
	}
}
