namespace TalreLin.BigNumbers.Menus.Loading
{
	using System;
	using UnityEngine;
	using System.Collections;
	using UnityEngine.SceneManagement;
	using TalreLin.BigNumbers.App;

	/// <summary>
	/// Sc loading.
	/// </summary>
	public class ScLoading : MonoBehaviour
	{
		/// <summary>
		/// The AO.
		/// </summary>
		private AsyncOperation AO = null;

		/// <summary>
		/// The loader anim prefab.
		/// </summary>
		private static GameObject m_LoadAnimPrefab = null;

		/// <summary>
		/// The m load anim.
		/// </summary>
		private static GOLoader m_Loader = null;

		/// <summary>
		/// The m sc to load.
		/// </summary>
		private static string m_ScToLoad = "";

		/// <summary>
		/// The on level exit delegate.
		/// </summary>
		public static Action m_OnLevelExit = null;

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			// Loads the scene name that LoadLevel stored before switching to this scene.
			StartCoroutine("LoadCoroutine");

			Screen.orientation = ScreenOrientation.AutoRotation;
		}

		/// <summary>
		/// Loads the coroutine.
		/// </summary>
		private IEnumerator LoadCoroutine()
		{
			this.AO = LoadLevelAsync(m_ScToLoad);
			this.AO.allowSceneActivation = true;

			yield return AO;
		}

		/// <summary>
		/// Loads the level async.
		/// </summary>
		protected AsyncOperation LoadLevelAsync(string _LevelStr)
		{
			return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_LevelStr);
		}

		private static readonly ScreenOrientation[] ORIENTATIONS_PORTRAITS = new[] {
			ScreenOrientation.Portrait,
			ScreenOrientation.PortraitUpsideDown
		};
		
		private static readonly ScreenOrientation[] ORIENTATIONS_LANDSCAPES = new[] {
			ScreenOrientation.LandscapeRight,
			ScreenOrientation.LandscapeLeft
		};

		/// <summary>
		/// On Destroy.
		/// </summary>
		void OnDestroy() {
			// Destroying this scene's object starts the loader's fade-out. m_Loader must be set by
			// then.
			m_Loader.StartFadeOut();
		}
		
		/// <summary>
		/// Gets all allowed orientations.
		/// </summary>
		public static ScreenOrientation[] GetAllowedOrientations (string _Level)
		{
			// Portrait is the default. Only the three names below map to landscape.
			var orientations = ORIENTATIONS_PORTRAITS;
			
			
			
			if (_Level == "ScIntroPuzzle")
			{
				orientations = ORIENTATIONS_LANDSCAPES;
			}
			
			if (_Level == "ScIntroMarket")
			{
				orientations = ORIENTATIONS_LANDSCAPES;
			}
			
			if (_Level == "ScTreasure")
			{
				orientations = ORIENTATIONS_LANDSCAPES;
			}
			return orientations;
		}
		
		/// <summary>
		/// Load Level.
		/// </summary>
		/// <param name="_Level">Level.</param>
		public static void LoadLevel(string _Level)
		{
            // Allows only one load at a time. The fade-out destroys the loader, and Unity then
            // compares it equal to null, which reopens this guard.
            if (m_Loader != null)
            {
                return;
            }

			// The exit callback runs at most once, then is cleared so it cannot fire for the next
			// level.
			if (m_OnLevelExit != null)
			{
				m_OnLevelExit();
			}
			m_OnLevelExit = null;

			// Must be set before the fade-in switches to ScLoading, whose Start reads it.
			m_ScToLoad = _Level;

            InstantiateLoaDAnim();
	
			ProfileContextManager.Instance.m_AnalyticsMgr.EnterMenuPage(_Level, true);
		}

        /// <summary>
        /// Instantiates the loa D anim.
        /// </summary>
        static void InstantiateLoaDAnim()
        {
            if (m_LoadAnimPrefab == null)
            {
                // The prefab is loaded once from Resources and then reused.
                m_LoadAnimPrefab = Resources.Load("Prefab/LoadAnimRod") as GameObject;
            }

            GameObject go = Instantiate(m_LoadAnimPrefab) as GameObject;
            go.transform.position = Camera.main.transform.position + new Vector3(0.0f, 0.0f, 1.0f);

            m_Loader = go.GetComponent<GOLoader>();

            // When the fade-in ends, this switches to the ScLoading scene. When the fade-out ends,
            // it destroys the loader.
            m_Loader.m_ActFadeIn += delegate
                {
                    Application.LoadLevel("ScLoading");
                };

            m_Loader.m_ActFadeOut += delegate
                {
                    Destroy(m_Loader.gameObject);
                };
        }
	}
}
