using TalreLin.AccountServices.MainMenu;
using Zenject;
using UnityEngine;

namespace TalreLin.AccountServices.Login.Views.Components
{
    /// <summary>
    /// Class that populates the title of the app in landscape mode, on the upper left corner.
    /// </summary>
    public class TitleLocalizer : MonoBehaviour
    {
        [Inject] private MainMenuController.Settings settings;
        [SerializeField] private RectTransform titleRoot;

        private void Start()
        {
            // Clears existing children so only the loaded title stays under titleRoot.
            foreach (Transform child in titleRoot.transform)
            {
                Destroy(child.gameObject);
            }

            // titleResourcePath must name an asset under a Resources folder.
            Instantiate(Resources.Load(settings.titleResourcePath), titleRoot);
        }
    }
}
