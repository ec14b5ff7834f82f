/*
 * Shows one profile's nickname on a button and raises OnClicked with that profile when the button
 * is pressed. The listener is attached in OnEnable and removed in OnDisable, so clicks reach
 * subscribers only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.Profiles.View {
    public class GameProfileButton : MonoBehaviour {
        public event GameProfileViewEventHandler OnClicked;

        public ProfileViewData Profile {
            get {
                return this.profile;
            }
            // Assigning through the property also updates the label; a value set only on the
            // serialized field is not shown until the property is assigned.
            set {
                this.profile = value;
                text.text = this.profile.nickname;
            }
        }

        [SerializeField]
        private ProfileViewData profile;

        [SerializeField]
        private Button button;

        [SerializeField]
        private Text text;

        private void OnEnable() {
            button.onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked() {
            OnClicked?.Invoke(Profile);
        }

        private void OnDisable() {
            button.onClick.RemoveListener(OnButtonClicked);
        }
    }
}
