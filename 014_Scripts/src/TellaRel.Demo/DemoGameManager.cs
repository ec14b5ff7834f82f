/*
 * One shared instance reads and writes each profile's State as a JSON string in PlayerPrefs under
 * DemoGame's key, and raises onProfileStateChanged after every save.
 */
using System;
using Ralvania.Profiles;
using UnityEngine;

namespace TellaRel.Demo
{
    // Saves the demo game's state of a profile and tells the profile's state manager
    public class DemoGameManager
    {
        public static DemoGameManager Instance { get; } = new DemoGameManager();

        public event Action<IProfile, DemoGame.State> onProfileStateChanged;

        public DemoGame.State GetState(IProfile profile)
        {
            var key = DemoGame.GetStorageKey(profile.Id);
            // A profile without a save gets a new State(0, 0), which isn't stored until SetState.
            return PlayerPrefs.HasKey(key) ? JsonUtility.FromJson<DemoGame.State>(PlayerPrefs.GetString(key)) : new DemoGame.State(0, 0);
        }

        public void SetState(IProfile profile, DemoGame.State state)
        {
            PlayerPrefs.SetString(DemoGame.GetStorageKey(profile.Id), JsonUtility.ToJson(state));
            // Writes to disk before listeners run, so they see the saved state.
            PlayerPrefs.Save();
            onProfileStateChanged?.Invoke(profile, state);
        }
    }
}
