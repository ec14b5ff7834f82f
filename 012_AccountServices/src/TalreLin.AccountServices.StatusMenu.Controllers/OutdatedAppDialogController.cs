using TalreLin.AccountServices.StatusMenu.Views;
using UnityEngine;

namespace TalreLin.AccountServices.StatusMenu.Controllers
{
    /// <summary>
    /// Tells the user that the app must be updated before it can be used.
    /// </summary>
    public class OutdatedAppDialogController : MonoBehaviour
    {
        [SerializeField] private LoginAccessSimpleDialogView dialog;

        private void Start()
        {
            dialog.OnValidate += OnValidate;
        }

        private void OnDestroy()
        {
            dialog.OnValidate -= OnValidate;
        }

        public void DisplayDialog()
        {
            dialog.State = LoginAccessSimpleDialogView.ViewState.Interactive;
            dialog.SetVisible(true);
        }

        private void OnValidate()
        {
            dialog.SetVisible(false);
        }
    }
}
