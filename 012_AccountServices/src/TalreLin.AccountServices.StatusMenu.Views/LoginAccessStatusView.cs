/*
 * A status view that shows exactly one of three child objects, the one matching State. Start
 * creates an empty child for each unassigned sign and refreshes, and each later State change
 * refreshes at once.
 */
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    /// <summary>
    /// The synchronization status of the logged in user: in progress, in error or ok, one sign for each.
    /// </summary>
    public class LoginAccessStatusView : View
    {
        public enum ViewState
        {
            Progress,
            Error,
            Ok
        }

        [SerializeField] private GameObject progress;
        [SerializeField] private GameObject error;
        [SerializeField] private GameObject ok;
        /// <summary>
        /// Defaults to Ok, so a new view shows the ok sign until told otherwise.
        /// </summary>
        [SerializeField] private ViewState state = ViewState.Ok;

        public ViewState State
        {
            get => state;
            set
            {
                state = value;
                Refresh();
            }
        }

        public override void Start()
        {
            base.Start();
            progress = progress ? progress : CreateSign("Progress");
            error = error ? error : CreateSign("Error");
            ok = ok ? ok : CreateSign("Ok");
            Refresh();
        }

        private GameObject CreateSign(string signName)
        {
            var sign = new GameObject(signName, typeof(RectTransform));
            sign.transform.SetParent(transform, false);
            return sign;
        }

        private void Refresh()
        {
            // The null checks cover State being set before Start creates missing signs; the signs
            // that already exist are updated now, and the rest are set when Start runs.
            if (progress) progress.SetActive(state == ViewState.Progress);
            if (error) error.SetActive(state == ViewState.Error);
            if (ok) ok.SetActive(state == ViewState.Ok);
        }
    }
}
