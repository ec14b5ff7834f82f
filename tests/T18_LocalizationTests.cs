/*
 * Checks that LocalizeText returns the stored text for a known key and null for a missing one.
 */
using Xunit;

namespace Tests
{
    public class T18_LocalizationTests
    {
        [Fact]
        public void T18_Localization_TheManagerLooksUpTheTellaRelTable_AndAMissingKeyGivesNull()
        {
            Family.Boot();

            Assert.Equal("Send a report", Family.Manager.LocalizeText("send_diagnostics_title"));
            Assert.Null(Family.Manager.LocalizeText("no_such_key"));
        }
    }
}
