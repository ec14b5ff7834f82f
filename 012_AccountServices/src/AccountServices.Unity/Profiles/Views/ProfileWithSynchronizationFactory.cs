/*
 * Zenject placeholder factory whose Create takes an ISynchronizer<IProfile> and yields a
 * ProfileListItemView.
 */
using Ralvania.Profiles;
using Ralvania.Synchronization;
using Zenject;
using Object = UnityEngine.Object;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileWithSynchronizationFactory : PlaceholderFactory<ISynchronizer<IProfile>, ProfileListItemView>
    {
    }
}
