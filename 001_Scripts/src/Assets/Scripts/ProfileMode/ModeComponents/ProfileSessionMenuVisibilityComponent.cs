/*
 * Shows or hides its own GameObject once, at Start, depending on whether the injected app context
 * allows the profile session menu.
 */
using App = TalreLin.BigNumbers.App;
using UnityEngine;

namespace TalreLin.BigNumbers.ModeComponents {
    public class ProfileSessionMenuVisibilityComponent : MonoBehaviour {
        [global::Zenject.Inject] private App.IAppContextServiceLayer appContextServiceLayer;

        void Start() {
            this.gameObject.SetActive(appContextServiceLayer.CanShowProfileSessionMenu());
        }
    }
}
