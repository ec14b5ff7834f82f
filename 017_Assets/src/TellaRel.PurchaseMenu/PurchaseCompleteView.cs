/*
 * Configures the purchase complete screen in two steps. Initialize sets which of the cross,
 * account and start-playing buttons show, and SetOneTimePurchase picks the message and whether the
 * learning apps button shows. Button clicks are raised as events for the controller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TellaRel.PurchaseMenu
{
    // Thanks the buyer; a buyer without an account is asked to sign up or log in to keep the purchase.
    public class PurchaseCompleteView : View
    {
        private const string TableReference = "TellaRel";

        [SerializeField] private Text messageText = default;
        [SerializeField] private Button crossButton = default;
        [SerializeField] private GameObject accountButtons = default;
        [SerializeField] private GameObject startPlayingButton = default;
        [SerializeField] private GameObject learningAppsButton = default;

        /// <summary>
        /// Each event starts with an empty handler, so raising it never fails without subscribers.
        /// </summary>
        public event Action OnClose = () => { };
        public event Action OnStartPlaying = () => { };
        public event Action OnLogin = () => { };
        public event Action OnSignup = () => { };
        public event Action OnViewLearningApps = () => { };

        private static string Localize(string key)
        {
            return UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, key);
        }

        public void Initialize(bool showCrossButton, bool askForAccount)
        {
            crossButton.gameObject.SetActive(showCrossButton);
            // The account buttons and the start playing button are exclusive: exactly one of the
            // two is shown.
            accountButtons.SetActive(askForAccount);
            startPlayingButton.SetActive(!askForAccount);
        }

        public void SetOneTimePurchase(bool oneTimePurchase)
        {
            // The message key depends only on whether the purchase was one-time; the learning apps
            // button shows just for subscriptions.
            messageText.text = Localize(oneTimePurchase ? "purchase_menu_complete_one_time" : "purchase_menu_complete_subscription");
            learningAppsButton.SetActive(!oneTimePurchase);
        }

        public void OnCloseButtonClicked()
        {
            OnClose();
        }

        public void OnStartPlayingClicked()
        {
            OnStartPlaying();
        }

        public void OnLoginClicked()
        {
            OnLogin();
        }

        public void OnSignupClicked()
        {
            OnSignup();
        }

        public void OnViewLearningAppsClicked()
        {
            OnViewLearningApps();
        }
    }
}
