/*
 * Turns a mode-dependent object on or off according to the shared exploration flag.
 */
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using Ralvania.Profiles.Synchronization.State;
using TalreLin.AccountServices.ModeComponents;
using UnityEngine;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationModeComponent : ModeComponent
    {
        [Inject]
        private ExplorationMode explorationMode;
        
        [SerializeField]
        private bool shouldDisableWithExplorationMode;
 
        protected override bool ShouldBeActive()
        {
            // Parsed as (!Enabled) == flag: with the flag true the object is active only while
            // exploration is off, and with it false only while exploration is on.
            return !explorationMode.Enabled == shouldDisableWithExplorationMode;
        }

    }
}
