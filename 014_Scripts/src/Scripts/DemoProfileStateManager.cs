/*
 * Bridges the demo game's saved state to profile synchronization commits. Game state changes
 * during play are wrapped as commits and pushed to subscribed observers, while a restored commit
 * is written to PlayerPrefs as JSON under the profile's storage key. GetState lazily builds the
 * cached commit from PlayerPrefs, falling back to a zero state, so the cache and the stored JSON
 * stay in step only through SetState.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ralvania.CloudStorage;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using UnityEngine;

namespace TellaRel.Demo
{
    public class DemoProfileStateManager : IProfileStateManager
    {
        private readonly IProfileSession profile;
        private readonly DemoGameManager gameManager;
        
        private Commit commit;
        /// <summary>
        /// Duplicate observers are rejected in Subscribe, so each observer gets one OnNext per
        /// update.
        /// </summary>
        private readonly List<IObserver<ICommit>> observers = new List<IObserver<ICommit>>();

        public DemoProfileStateManager(IProfileSession profile, DemoGameManager gameManager)
        {
            this.profile = profile;
            this.gameManager = gameManager;
            // Subscribing here means every instance listens to the game manager until Dispose
            // removes the handler.
            Initialize();
        }

        public void Initialize()
        {
            gameManager.onProfileStateChanged += OnStateChanged;
        }

        public void Dispose()
        {
            gameManager.onProfileStateChanged -= OnStateChanged;
        }
        
        public IDisposable Subscribe(IObserver<ICommit> observer)
        {
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }
            
            return new Unsubscriber<ICommit>(observers, observer);
        }

        public ICommit GetState()
        {
            // The cache is filled once; after SetState(null) clears it, the next call reloads from
            // PlayerPrefs or the default state.
            return commit = commit ?? new Commit(GenerateStorageData());
        }

        public void UpdateState(ICommit commit)
        {
            // The wrapped copy is cached, but observers receive the argument exactly as passed.
            this.commit = new Commit(commit);
            
            foreach (var observer in observers)
            {
                observer.OnNext(commit);
            }
        }

        public void SetState(ICommit state)
        {
            // Restoring is refused mid-session so a restored commit cannot overwrite live game
            // state.
            if (profile.IsPlaying())
            {
                throw new ProfileStateSynchronizationException(profile.Profile, "unable to restore commit during profile play session");
            }
            
            if (state == null)
            {
                commit = null;
                // Deleting the key makes the next GetState fall back to a State(0, 0) commit.
                PlayerPrefs.DeleteKey(DemoGame.GetStorageKey(profile.Profile.Id));
            }
            else
            {
                commit = new Commit(state);
                PlayerPrefs.SetString(DemoGame.GetStorageKey(profile.Profile.Id), JsonUtility.ToJson(DemoGame.State.FromBytes(state.Data)));
            }
        }
        
        private void OnStateChanged(IProfile profile, DemoGame.State state)
        {
            // Changes raised outside a play session are ignored and produce no commit.
            if (this.profile.IsPlaying())
            {
                UpdateState(new Commit(state));
            }
        }
        
        private DemoGame.State GenerateStorageData()
        {
            var key = DemoGame.GetStorageKey(profile.Profile.Id);
            return !PlayerPrefs.HasKey(key) ? new DemoGame.State(0, 0) : JsonUtility.FromJson<DemoGame.State>(PlayerPrefs.GetString(key));
        }

        public class Factory : IFactory<IProfile, IProfileStateManager>
        {
            private readonly IProfileSessionManager profileContextManager;
            private readonly DemoGameManager gameManager;

            public Factory(IProfileSessionManager profileContextManager, DemoGameManager gameManager)
            {
                this.profileContextManager = profileContextManager;
                this.gameManager = gameManager;
            }
            
            public IProfileStateManager Create(IProfile profile)
            {
                return new DemoProfileStateManager(profileContextManager.GetOrCreate(profile), gameManager);
            }
        }
        
        /// <summary>
        /// Reads progression and version from commit metadata so commits can be ordered without
        /// decoding Data.
        /// </summary>
        public class Commit : ICommit, IMetadataHolder
        {
            public const string progressionKey = "progression";
            public const string progressionVersionKey = "version";
            
            private readonly ICommit commit;

            public Commit(DemoGame.State state) : this(new Ralvania.Synchronization.Commit(state.GetBytes(), GetMetadata(state))) { }
            public Commit(ICommit commit)
            {
                this.commit = commit;
            }

            public byte[] Data => commit.Data;
            /// <summary>
            /// The wrapped commit must implement IMetadataHolder, or this cast throws.
            /// </summary>
            public IDictionary<string, string> Metadata => ((IMetadataHolder) commit).Metadata;
            public bool Equals(ICommit other)
            {
                return commit.Equals(other);
            }

            /// <summary>
            /// Progression is the game score, as written by GetMetadata.
            /// </summary>
            public int Progression => GetValueFromMetadata(progressionKey, Metadata);
            public int Version => GetValueFromMetadata(progressionVersionKey, Metadata);
            /// <summary>
            /// Newer commits sort first: version 2, progression 5 against version 2, progression 3
            /// gives -1, and version 1 against version 2 gives 1.
            /// </summary>
            public int CompareTo(ICommit other)
            {
                var context = new Commit(other);
                if (Version == context.Version && Progression == context.Progression) { return 0; }
                return Version > context.Version || (Version == context.Version && Progression >= context.Progression) ? -1 : 1;
            }

            private static IDictionary<string, string> GetMetadata(DemoGame.State state)
            {
                var destination = new Dictionary<string, string>();
                destination.Add(progressionKey, state.score.ToString(CultureInfo.InvariantCulture));
                destination.Add(progressionVersionKey, state.version.ToString(CultureInfo.InvariantCulture));
                return destination;
            }

            private static int GetValueFromMetadata(string key, IDictionary<string, string> metadata)
            {
                // A missing key yields -1, so a commit without metadata ranks below any real one;
                // a non-numeric value makes int.Parse throw.
                return !metadata.ContainsKey(key) ? -1 : int.Parse(metadata[key], CultureInfo.InvariantCulture);
            }
        }
    }
}
