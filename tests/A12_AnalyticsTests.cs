using System.Linq;
using Servers.Analytics;
using Xunit;

namespace Tests
{
    public class A12_AnalyticsTests
    {
        const string ApiKey = "bignumbers-account-services";

        [Fact]
        public void A12_Analytics_AStudentsLoginReachesTheAnalyticsServerUnderTheirId()
        {
            Account.Boot();

            Account.PlayAsAda();

            var events = Start.Servers.Analytics.Events;
            Assert.Contains(events, e => e.EventType == "Try Login" && e.Json.GetProperty("event_properties").GetProperty("user_type").GetString() == "Student");
            var added = Assert.Single(events, e => e.EventType == "Add Profile");
            Assert.Equal("student-ada", added.UserId);
            Assert.Equal("Ada", added.Json.GetProperty("event_properties").GetProperty("profile_name").GetString());
            Assert.All(events, e => Assert.Equal(ApiKey, e.ApiKey));
        }

        [Fact]
        public void A12_Analytics_EventsRaisedOfflineAreSentOnceTheServerAnswersAgain()
        {
            Account.Boot();
            Start.Servers.Analytics.Dispose();
            Account.LogIn("Student", "student-ada");

            using var server = new AnalyticsServer(5104, ApiKey);
            Account.Type("Canvas/JoinClass/Code", "NUM4B");
            Account.Tap("Canvas/JoinClass/Join");

            var events = server.Events.Select(e => e.EventType).ToList();
            Assert.Contains("Try Login", events);
            Assert.Contains("Add Profile", events);
            Assert.Contains(server.Events, e => e.EventType == "Display LoginAccess Screen" && e.Json.GetProperty("event_properties").GetProperty("screen_name").GetString() == "AvatarSelection");
        }
    }
}
