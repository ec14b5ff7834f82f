/*
 * Declares the backend calls the app depends on: the user's email and data, creating a stub user,
 * exchanging a shared-login token, redeeming and reading a student pass, the plans that contain a
 * feature, sending a store receipt, and loading subtitles. Most answers come back as observables,
 * while the two token calls are UniTasks that take a cancellation token.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.OAuth;
using TellaRel.StudentPass;

namespace TellaRel.Service
{
    public interface ITellaRelService
    {
        IObservable<string> GetEmail();

        UniTask<AuthorizationToken> CreateStubUser(CancellationToken cancellationToken = default);

        IObservable<UserData> GetUserData(string userID);

        IObservable<RedeemFeatureCouponResponse> RedeemStudentPass(string teacherId, string token);

        IObservable<StudentPassFeatureCoupon> GetStudentPassFeatureCoupon(string userId);

        IObservable<IapProduct[]> GetPlansContaining(string featureName);

        IObservable<string> SendReceiptToBackend(string productID, string receipt, string userID, bool isStub,
            bool nonConsumable);

        IObservable<string> LoadSubtitles(string httpLiveStreamingLink, string language);

        UniTask<AuthorizationToken> SharedLoginTokenExchange(string idToken, string deviceSecret, string oauthClientId);
    }
}
