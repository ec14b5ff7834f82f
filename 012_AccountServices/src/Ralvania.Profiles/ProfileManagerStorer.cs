using System;
using Ralvania.Profiles.Storage;
using VALROVIA.Core;
using VALROVIA.Persistence;

namespace Ralvania.Profiles
{
    public class ProfileManagerStorer : Zenject.IInitializable, IDisposable, IObserver<ProfileManagerState>
    {
        public const string storageKey = "Profiles";

        public ProfileManagerStorer(IStateable<ProfileManagerState> stateable, IObservable<ProfileManagerState> observable, IFullDataStorage storage)
        {
            throw new NotImplementedException();
        }

        public void Initialize() => throw new NotImplementedException();

        public void Load() => throw new NotImplementedException();

        public void Save() => throw new NotImplementedException();

        public void Dispose() => throw new NotImplementedException();

        public void OnCompleted() => throw new NotImplementedException();

        public void OnError(Exception error) => throw new NotImplementedException();

        public void OnNext(ProfileManagerState value) => throw new NotImplementedException();
    }
}
