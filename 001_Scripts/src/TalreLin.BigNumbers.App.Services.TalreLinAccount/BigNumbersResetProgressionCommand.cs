/*
 * Resets the current profile's progression. It resets the profile status data and saves it, flags
 * the profile's stored data as dirty and persists it, then awaits a reload of the profile session.
 * The steps run in that order, so the reset state is what gets saved and persisted before the
 * reload.
 */
using System;
using System.Threading;

using Cysharp.Threading.Tasks;

using TalreLin.AccountServices.Commands;

using UnityEngine;

using Zenject;

using Ralvania.Profiles.Session;

using TalreLin.AccountServices.Storage;

namespace TalreLin.BigNumbers.App.Services.TalreLinAccount
{
    [CreateAssetMenu(
        menuName = "TalreLin/BigNumbers/Create ResetProgressionCommand",
        fileName = "BigNumbersResetProgressionCommand")]
    public class BigNumbersResetProgressionCommand : ResetProgressionCommand
    {
        [InjectOptional]
        IProfileSession profileSession;

        [Inject]
        DataStorageManager dataStorageManager;

        public override async UniTask Execute(
            CancellationToken cancellationToken = default,
            IProgress<float> progress = null)
        {
            Debug.Log($"===> Reset progression for profile {profileSession.Profile}");

            // Reset progression
            ProfileContextManager.Instance.ProfileStatusManager.Reset();
            // Save
            ProfileContextManager.Instance.ProfileStatusManager.Save();

            // Force persistance
            dataStorageManager.SetDirty(profileSession.Profile.Id, true);
            dataStorageManager.PersistChanges();

            // Reload profile
            await profileSession.Reload();
        }
    }
}
