// Stand-in for what the game (part 001, not in the build yet) hands the account services: the profile state manager
// and the commands that start, reload and quit a profile session. Plain: a profile's state is kept in memory, the start
// command loads the game's first scene (its stand-in is empty), the quit command goes back to "MainMenu".
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using TalreLin.AccountServices.Installers;
using TalreLin.Commands;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class GameHost
    {
        /// <summary>Puts the game's assets where the account services' installer asset names them.</summary>
        public static void Register()
        {
            States.Clear();
            Host.RegisterResource("BigNumbers/ProfileStateManagerInstaller", ScriptableObject.CreateInstance<StateManagerInstaller>());
            Host.RegisterResource("BigNumbers/ProfileSessionStartCommand", SceneCommand.Create("ScIntroPuzzle"));
            Host.RegisterResource("BigNumbers/ProfileQuitCommand", SceneCommand.Create("MainMenu"));
            Host.RegisterResource("BigNumbers/StartGameCommand", SceneCommand.Create("ScIntroPuzzle"));
            Host.RegisterResource("BigNumbers/LoadGameSettingsMenuCommand", SceneCommand.Create("TellaRelGameMenu"));
        }

        /// <summary>Each profile's state, as the game last saved or a sync restored it.</summary>
        public static readonly Dictionary<string, ICommit> States = new();

        public class StateManagerInstaller : ProfileStateManagerScriptableInstaller<StateManager> { }

        public class StateManager : IProfileStateManager
        {
            readonly IProfileSession session;
            readonly List<IObserver<ICommit>> observers = new();

            public StateManager(IProfileSession session) => this.session = session;

            public ICommit GetState() => States.TryGetValue(session.Profile.Id, out ICommit state) ? state : new Save(new Commit(Array.Empty<byte>(), null));

            public void SetState(ICommit state)
            {
                if (state != null && session.IsPlaying())
                    throw new ProfileStateSynchronizationException(session.Profile, "unable to restore commit during profile play session");
                if (state == null) States.Remove(session.Profile.Id);
                else States[session.Profile.Id] = new Save(state);
            }

            /// <summary>What the game does when it saves the profile: the new state, told to the synchronizer's triggers.</summary>
            public void UpdateState(ICommit commit)
            {
                States[session.Profile.Id] = new Save(commit);
                foreach (IObserver<ICommit> observer in observers.ToArray()) observer.OnNext(commit);
            }

            public IDisposable Subscribe(IObserver<ICommit> observer)
            {
                observers.Add(observer);
                return new Unsubscriber<ICommit>(observers, observer);
            }

            public void Dispose() { }
        }

        /// <summary>A state as the game ranks its saves (its ProfileStateManager.Commit): the higher "data_generation" is the newer.</summary>
        public class Save : ICommit
        {
            readonly ICommit commit;

            public Save(ICommit commit) => this.commit = commit;

            public byte[] Data => commit.Data;

            public IDictionary<string, string> Metadata => commit.Metadata;

            public bool Equals(ICommit other) => commit.Equals(other);

            public int CompareTo(ICommit other) => -Generation(this).CompareTo(Generation(other));

            static int Generation(ICommit commit) =>
                commit != null && commit.Metadata.TryGetValue("data_generation", out string value) && int.TryParse(value, out int generation) ? generation : -1;
        }

        public class SceneCommand : CommandScriptableObject
        {
            string scene;

            public static SceneCommand Create(string scene)
            {
                var command = CreateInstance<SceneCommand>();
                command.scene = scene;
                return command;
            }

            public override async UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null)
            {
                await SceneManager.LoadSceneAsync(scene).ToUniTask();
            }
        }
    }
}
