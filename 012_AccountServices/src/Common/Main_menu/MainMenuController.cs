/*
 * Drives the main menu. On Start it applies the look from Settings: pedestal colour, an optional
 * decor prefab and a replaceable title prefab. It shows the tutorial arrow only when no profile
 * exists, and shows the profile selector after a short delay. When the selector reports a launched
 * profile, the controller stops listening, plays an optional start sound and starts that profile.
 * It uses the optional launcher if one is bound and the session manager otherwise. A change of
 * logged-in user re-checks whether the selector has profiles to show.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.AccountServices.MainMenu
{
    public class MainMenuController : MonoBehaviour
    {
        /// <summary>
        /// Settings can come from the container or from the inspector. InitializeCustomization
        /// reads it without a null check, so one of the two must supply it.
        /// </summary>
        [System.Serializable]
        public class Settings
        {
            public string customDecorPrefab;
            public string titleResourcePath = "Navigation/Title_UI";
            public Color pedestalColor = Color.white;
        }

        [Inject]
        private IInstantiator instantiator;

        [Inject]
        private IProfileSessionManager profileSessionManager;

        [Inject]
        private ILoginAccessController loginAccess;

        [Inject]
        private ISyncProfileManager profileManager;

        /// <summary>
        /// When no launcher is bound, OnProfileLaunched falls back to the profile session manager.
        /// </summary>
        [InjectOptional]
        private IProfileLauncher profileLauncher;

        [InjectOptional]
        [SerializeField]
        private Settings settings = null;

        [Header("Dependencies")]
        [SerializeField]
        private GameObject titleContainer;

        [SerializeField]
        private GameObject tutorArrow;

        [SerializeField]
        private ProfileSelectorView profileSelector;

        [SerializeField]
        private Image pedestal;

        [SerializeField]
        private Transform customDecorContainer;

        [SerializeField]
        private AudioClip start;

        [SerializeField]
        private float startVolume = 0.5f;

        #region Initialization
        private void Start()
        {
            InitializeCustomization();
            profileSelector.onProfileLaunched += OnProfileLaunched;
            loginAccess.OnCurrentUserChanged += OnCurrentUserChanged;
            tutorArrow.SetActive(!profileManager.Any());
            // The returned task is not awaited, so Start finishes before the selector's visibility
            // is set.
            InitializeProfileSelectorAsync();
        }
        #endregion

        private void OnProfileLaunched(string profileId)
        {
            // Listeners are removed first, so further launch events or user changes are ignored
            // while this profile starts.
            RemoveListeners();
            if (start)
            {
                AudioSource.PlayClipAtPoint(start, Camera.main.transform.position, startVolume);
            }

            if (profileLauncher != null)
            {
                // The launch task is started and not awaited.
                profileLauncher.LaunchProfile(profileManager.Get(profileId)).Forget();
            }
            else
            {
                profileSessionManager.Start(profileManager.Get(profileId)).Forget();
            }
        }

        private void OnDestroy()
        {
            // Covers destruction without any launch. After a launch the same handlers are removed
            // a second time.
            RemoveListeners();
        }

        private void RemoveListeners()
        {
            profileSelector.onProfileLaunched -= OnProfileLaunched;
            loginAccess.OnCurrentUserChanged -= OnCurrentUserChanged;
        }

        private void OnCurrentUserChanged(VALROVIA.Backend.UserBackend.IUserInfo currentUser)
        {
            InitializeProfileSelectorAsync();
        }

        private async UniTask InitializeProfileSelectorAsync()
        {
            // Waits 200 ms of scaled time on the Update loop, then shows the selector only if it
            // lists any profile. The token cancels the wait if this object is destroyed first.
            await UniTask.Delay(200, false, PlayerLoopTiming.Update, this.GetCancellationTokenOnDestroy());
            profileSelector.SetVisible(profileSelector.Profiles.Any());
        }

        private void InitializeCustomization()
        {
            pedestal.color = settings.pedestalColor;

            if (!string.IsNullOrEmpty(settings.customDecorPrefab))
            {
                instantiator.InstantiatePrefabResource(settings.customDecorPrefab, customDecorContainer);
            }

            // Old title objects are destroyed before the new title is created. Unity's Destroy is
            // deferred to the end of the frame, so the old and new titles briefly coexist.
            foreach (Transform child in titleContainer.transform)
            {
                Destroy(child.gameObject);
            }
            // The title prefab is loaded from a Resources folder by its path, which by default is
            // "Navigation/Title_UI".
            instantiator.InstantiatePrefab(Resources.Load(settings.titleResourcePath), titleContainer.transform);
        }
    }
}
