/*
 * Binds the BigNumbers ProfileStateManager through the generic
 * ProfileStateManagerScriptableInstaller base. The class adds no members of its own, so all of its
 * behaviour comes from that base.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

using Ralvania.Profiles;

using TalreLin.AccountServices.Storage;

using TalreLin.Persistence.Serialization;
using TalreLin.Persistence.Json.Serialization.Converters;

using Ralvania.CloudStorage;
using Ralvania.Synchronization;

using TalreLin.AccountServices.Installers;

namespace TalreLin.BigNumbers.App.Services.TalreLinAccount
{
    [CreateAssetMenu(menuName = "TalreLin/BigNumbers/Create ProfileStateManagerInstaller", fileName = "ProfileStateManagerInstaller", order = 0)]
    public class ProfileStateManagerInstaller : ProfileStateManagerScriptableInstaller<BigNumbers.App.Synchronization.ProfileStateManager>
    {

    }
}
