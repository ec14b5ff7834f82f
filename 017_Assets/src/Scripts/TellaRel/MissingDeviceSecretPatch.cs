/*
 * Repairs a logged-in session whose encrypted data has no device secret. If the authorization
 * token still holds one, it and the id token are copied into the session and saved. Otherwise a
 * stub user with student pass access is left unchanged. Other stub users switch to an existing
 * stub from the shared keystore or to a newly created one, and the purchase receipt is then saved
 * to the backend. Full accounts are left untouched. Errors are logged and rethrown.
 */
using System.Diagnostics;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TellaRel
{
    public static class MissingDeviceSecretPatch
    {
        public static async UniTask Patch(TellaRelManager manager)
        {
            if (!manager.LoginAccessController.LoggedIn)
            {
                return;
            }
            
            if (!string.IsNullOrEmpty(manager.Session.Data.deviceSecret))
            {
                // User has a device secret, no need to patch.
                return;
            }

            // A device secret made only of whitespace counts as missing and leads to the stub-user
            // replacement below.
            if (!string.IsNullOrWhiteSpace(manager.Session.AuthorizationToken.DeviceSecret))
            {
                // user has device secret in auth token but not in encrypted data.
                // Let's include it but not yet trigger related missing token flow yet.
                manager.Session.Data.deviceSecret = manager.Session.AuthorizationToken.DeviceSecret;
                manager.Session.Data.idToken = manager.Session.AuthorizationToken.IdToken;
                manager.Session.Save();
                UnityEngine.Debug.Log("User has not yet lost their device secret. Saving it.");
                return;
            }
            
            
            UnityEngine.Debug.LogError("User has lost their device secret!");
            try
            {
                if (manager.LoginAccessController.CurrentUserIsStubUser)
                {
                    UnityEngine.Debug.Log("User is stub user.");

                    if (manager.AccessService.HasStudentPassAccessToCurrentApp)
                    {
                        UnityEngine.Debug.LogError($"user has student pass access. We can't transfer student passes to new user so we dont create a new stub user.");
                        return;
                    }

                    // A stub already stored in the shared keystore for the current backend
                    // environment is reused before a new one is created.
                    var existingStub = manager.LoginAccessController.GetUsersFromSharedKeystore(true, true, manager.BackendSettings.BackendEnvironment.ToString()).stubUsers.FirstOrDefault();
                    if (existingStub != null)
                    {
                        await manager.LoginService.LoginWithSharedLoginUser(existingStub);
                    }
                    else
                    {
                        // The bypass is needed because the user is still logged in as the stub
                        // being replaced.
                        await manager.LoginService.CreateStubUser(bypassLoginCheck: true);
                    }
                    // Runs after the login has switched, so the receipt is saved for the new stub
                    // user.
                    manager.PurchasingManager.SaveReceiptToBackend();
                }
                else
                {
                    UnityEngine.Debug.Log("User is normal user. We do nothing as the user can still login into other apps manually.");
                }
            }   
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogException(e);
                throw;
            }

        }
    }
}
