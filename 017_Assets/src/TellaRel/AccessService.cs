using System;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TellaRel.Login;
using TellaRel.Service;

namespace TellaRel
{
    public class NoAccessException : Exception
    {
        public NoAccessException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Decides what the user may use from the user data the backend last returned (kept in the Session):
    /// a valid subscription or one-time purchase, or an active student pass, that includes this app's feature.
    /// Without user data there is no access.
    /// </summary>
    public class AccessService
    {
        private const int PremiumMaxNumberOfProfiles = 6;
        private const int DefaultMaxNumberOfProfiles = 1;

        private readonly Session session;
        private readonly ITellaRelService service;
        private readonly ILoginAccessController loginAccessController;
        private readonly string featureName;

        public AccessService(Session session, ITellaRelService service, ILoginAccessController loginAccessController,
            string featureName)
        {
            this.session = session;
            this.service = service;
            this.loginAccessController = loginAccessController;
            this.featureName = featureName;
        }

        private UserData UserData => session.Data.userData;

        public bool HasPremiumAccess => UserData?.subscriptions?.Any(subscription => !subscription.free && subscription.Includes(featureName)) ?? false;

        public bool HasFreeAccess => UserData?.subscriptions?.Any(subscription => subscription.free && subscription.Includes(featureName)) ?? false;

        public bool HasStudentPassAccessToCurrentApp => UserData?.GetValidStudentPassFeatureCoupon()?.Includes(featureName) ?? false;

        public bool HasAccessToGame => HasPremiumAccess || HasFreeAccess || HasStudentPassAccessToCurrentApp;

        public int MaxNumberOfProfiles => HasPremiumAccess ? PremiumMaxNumberOfProfiles : DefaultMaxNumberOfProfiles;

        public bool HasAccessToFeature(string feature)
        {
            return UserData?.HasAccessToFeature(feature) ?? false;
        }

        /// <summary>
        /// Reads the user data from the backend again, saves it, and throws a NoAccessException if it grants no access to this app.
        /// </summary>
        public async UniTask CheckAccessToGame(bool refreshIfExpired = true, CancellationToken cancellationToken = default)
        {
            if (!loginAccessController.LoggedIn)
            {
                throw new NoAccessException("Not logged in.");
            }

            if (refreshIfExpired && loginAccessController.SessionExpired)
            {
                await loginAccessController.RefreshSession(cancellationToken);
            }

            var userData = await service.GetUserData(loginAccessController.CurrentUserID)
                .ToUniTask(cancellationToken: cancellationToken);

            session.Data.userData = userData;
            session.Data.cachedStudentPassFeatureCoupon = userData?.GetValidStudentPassFeatureCoupon() ?? session.Data.cachedStudentPassFeatureCoupon;
            session.Data.hadAccessToGameLastTimeOnline = HasAccessToGame;
            session.Save();

            if (!HasAccessToGame)
            {
                throw new NoAccessException($"User {loginAccessController.CurrentUserID} has no access to {featureName}.");
            }
        }
    }
}
