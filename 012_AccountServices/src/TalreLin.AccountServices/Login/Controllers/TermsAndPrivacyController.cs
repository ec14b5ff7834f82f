/*
 * Opens the privacy policy or the terms page in the system browser when the matching button is
 * clicked. Button listeners are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.Login.Controllers
{
    public class TermsAndPrivacyController : MonoBehaviour
    {
        /// <summary>
        /// Serialized fields, so a value set in the inspector replaces these defaults.
        /// </summary>
        [SerializeField] private string privacyPolicyUrl = "https://company.example/privacy-policy";
        [SerializeField] private string termsAndConditionsUrl = "https://company.example/terms-and-conditions";
        [SerializeField] private Button privacyPolicyButton;
        [SerializeField] private Button termsAndConditionsButton;

        public void Start()
        {
            privacyPolicyButton.onClick.AddListener(OnPrivacyPolicyButtonClick);
            termsAndConditionsButton.onClick.AddListener(OnTermsAndConditionsButtonClick);
        }

        private void OnPrivacyPolicyButtonClick() => Application.OpenURL(privacyPolicyUrl);

        private void OnTermsAndConditionsButtonClick() => Application.OpenURL(termsAndConditionsUrl);

        /// <summary>
        /// Removes exactly the handlers added in Start. Both button references must be assigned in
        /// the inspector, or Start and this method throw.
        /// </summary>
        public void OnDestroy()
        {
            privacyPolicyButton.onClick.RemoveListener(OnPrivacyPolicyButtonClick);
            termsAndConditionsButton.onClick.RemoveListener(OnTermsAndConditionsButtonClick);
        }
    }
}
