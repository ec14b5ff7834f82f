/*
 * Hosts the game profile screen. On launch it points the profile management controller at the
 * app's profile manager, refreshes it with a token that is cancelled when this object is
 * destroyed, and listens for a profile launch. Launching a profile closes the controller and
 * completes the screen with a ProfileScreenCompletion whose DidLogOut is false.
 */
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;
using TellaRel.Profiles.View;
using UnityEngine;
using valrovia.ViewSystem;
using ScreenCompletion = TellaRel.ScreenCompletion;

namespace TellaRel.GameProfiles
{
    /// <summary>
    /// Completion result that tells the caller whether the user logged out; this screen only
    /// creates it with false.
    /// </summary>
    public class ProfileScreenCompletion : ScreenCompletionDefault
    {
        private bool didLogOut;
        
        public bool DidLogOut => didLogOut;

        public ProfileScreenCompletion(bool didLogOut)
        {
            this.didLogOut = didLogOut;
        }
    }
    
    [RequireComponent(typeof(GameProfileManagementViewController))]
    public class GameProfileScreenController : ScreenController<View>
    {
        [SerializeField] private GameProfileManagementViewController controller;
        [SerializeField] private RalvaniaAccountManagementViewController accountManagement;
        
        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            controller.Manager = TellaRelManager.Instance.ProfileManager;
            controller.Refresh(this.GetCancellationTokenOnDestroy()).Forget();
            
            RemoveEventListeners();
            AddEventListeners();
        }
        
        private void OnProfileLaunched(IProfile profile)
        {
            controller.Close();
            Complete(new ProfileScreenCompletion(false));
        }

        private void AddEventListeners()
        {
            controller.OnProfileLaunched += OnProfileLaunched;
        }
        
        private void RemoveEventListeners()
        {
            controller.OnProfileLaunched -= OnProfileLaunched;
        }

        private void OnDestroy()
        {
            RemoveEventListeners();
        }
    }
}
