using System;
using valrovia.ViewSystem;

namespace TellaRel.PurchaseMenu
{
    // The learning apps that the purchase unlocks (their icons are laid out in the scene).
    public class LearningAppsView : View
    {
        public event Action OnContinue = () => { };
        public event Action OnClose = () => { };

        public void OnContinueButtonClicked()
        {
            OnContinue();
        }

        public void OnCloseButtonClicked()
        {
            OnClose();
        }
    }
}
