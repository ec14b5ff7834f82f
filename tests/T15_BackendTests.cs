/*
 * Tests the backend service through its observables. Await subscribes to a call and runs up to 600
 * frames until the first value arrives. A user's data must gain access to "bignumbers" once the
 * server grants "family_annual", but must still lack "read". The plans containing "bignumbers"
 * must be the annual and monthly family plans of one platform, with a 20 percent discount on the
 * annual, and no plan may contain "read".
 */
using System.Linq;
using Start;
using TellaRel.Service;
using UniRx;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class T15_BackendTests
    {
        /// <summary>
        /// done is set on the first value, so the wait ends there and that value is returned. An
        /// error is rethrown from inside the observer.
        /// </summary>
        static T Await<T>(System.IObservable<T> call)
        {
            T result = default;
            bool done = false;
            call.Subscribe(r => { result = r; done = true; }, e => throw e);
            Assert.True(Host.RunUntil(() => done, 600));
            return result;
        }

        [Fact]
        public void T15_Backend_UserDataOfTheSignedInUserCarriesTheSubscriptionTheServerGranted()
        {
            Family.Boot();
            string userId = Family.Manager.LoginAccessController.CurrentUserID;
            // The same user must lack access before the grant, which shows that the grant causes
            // the change.
            Assert.False(Await(Family.Manager.Service.GetUserData(userId)).HasAccessToFeature("bignumbers"));

            Start.Servers.TellaRel.GrantSubscription(userId, "family_annual");

            UserData data = Await(Family.Manager.Service.GetUserData(userId));
            Assert.Equal(userId, data.user.uuid);
            Assert.True(data.HasAccessToFeature("bignumbers"));
            Assert.False(data.HasAccessToFeature("read"));
        }

        [Fact]
        public void T15_Backend_PlansAreThisPlatformsOnesWithTheFeature_WithTheirDiscount()
        {
            Family.Boot();

            IapProduct[] plans = Await(Family.Manager.Service.GetPlansContaining("bignumbers"));
            // Ordering the plan codes makes the check independent of the order the server returns
            // them in.
            Assert.Equal(new[] { "family_annual", "family_monthly" }, plans.Select(p => p.planCode).OrderBy(c => c));
            // Single over Distinct requires that every returned plan has the same platform.
            Assert.Single(plans.Select(p => p.platform).Distinct());
            Assert.Equal(20, plans.Single(p => p.planCode == "family_annual").discountPercent);
            Assert.Empty(Await(Family.Manager.Service.GetPlansContaining("read")));
        }
    }
}
