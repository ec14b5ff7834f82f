/*
 * Starts the game. It destroys any existing ProfileContextManager GameObject, then loads
 * mainMenuScene, ScIntroPuzzle by default, with the serialized scene parameters, and completes
 * when loading finishes.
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
	///		Command which starts game
	/// </summary>
	public class StartGameCommand : CommandScriptableObject
	{
		[SerializeField] private string mainMenuScene = "ScIntroPuzzle";
		[SerializeField] private LoadSceneParameters parameters;
		public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
		{
			if (ProfileContextManager.Instance)
			{
				Destroy(ProfileContextManager.Instance.gameObject);
			}

			await SceneManager.LoadSceneAsync(mainMenuScene, parameters).ToUniTask();
		}
	}
}
