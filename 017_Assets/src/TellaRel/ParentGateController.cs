/*
 * Runs the parent gate screen: on launch it wires the view's events and shows or hides the close
 * button from the launch data. It completes the screen once the view reports the instruction
 * achieved, and returns to the game on close.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TellaRel
{
    public class ParentGateScreenLaunchData : ScreenLaunchData
    {
        private bool showCloseButton;
        public bool ShowCloseButton => showCloseButton;

        public ParentGateScreenLaunchData(bool showCloseButton)
        {
            this.showCloseButton = showCloseButton;
        }
    }
    
    public class ParentGateController : ScreenController<ParentGateView>
    {
        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            // Removing first keeps a relaunch from stacking duplicate handlers on the same view.
            RemoveEventListeners();
            AddEventListeners();

            // Any other ScreenLaunchData type makes this cast throw InvalidCastException.
            var launchData = (ParentGateScreenLaunchData)screenLaunchData;
            Screen.ToggleCloseButton(launchData.ShowCloseButton);
        }

        void OnClose()
        {
            Manager.GoToGame().Forget();
        }
 
        void OnInstructionAchieved()
        {
            // Unsubscribing before Complete stops a second achievement event from completing the
            // screen again.
            RemoveEventListeners();            
            Complete();
        }

        void AddEventListeners()
        {
            Screen.OnInstructionAchieved += OnInstructionAchieved;
            Screen.OnClose -= OnClose;
            Screen.OnClose += OnClose;
        }

        void RemoveEventListeners()
        {
            Screen.OnInstructionAchieved -= OnInstructionAchieved;
            Screen.OnClose -= OnClose;
        }

        void OnDestroy()
        {
            RemoveEventListeners();
        }
    }
}
