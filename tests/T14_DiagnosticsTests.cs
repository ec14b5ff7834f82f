/*
 * Tests SendReportWithUserDialog. When confirmed with OK, the message must reach the diagnostics
 * server and a thank-you dialog must follow. When cancelled, no report may arrive. With
 * confirmation off and the diagnostics server disposed, the user must see the no-internet message.
 */
using Cysharp.Threading.Tasks;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class T14_DiagnosticsTests
    {
        [Fact]
        public void T14_Diagnostics_ConfirmedReportReachesTheServer_AndTheUserIsTold()
        {
            Family.Boot();
            Family.Manager.DiagnosticsManager.SendReportWithUserDialog("The basket froze").Forget();
            Host.RunFrames(30);
            FamilyDialog.Tap("OkButton");

            // Up to 600 frames are allowed for both the report's arrival and the follow-up dialog.
            Assert.True(Host.RunUntil(() => Start.Servers.Diagnostics.Reports.Count == 1 && FamilyDialog.Shown() != null, 600));
            Assert.Equal("The basket froze", Start.Servers.Diagnostics.Reports[0].Message);
            Assert.Equal("The report was sent. Thank you!", FamilyDialog.Message());
        }

        [Fact]
        public void T14_Diagnostics_DeclinedSendsNothing()
        {
            Family.Boot();
            Family.Manager.DiagnosticsManager.SendReportWithUserDialog("never sent").Forget();
            Host.RunFrames(30);
            // Cancel is given 120 frames, so a report sent late would still show up in the
            // assertion.
            FamilyDialog.Tap("CancelButton", frames: 120);

            Assert.Empty(Start.Servers.Diagnostics.Reports);
        }

        [Fact]
        public void T14_Diagnostics_UnreachableServerTellsTheUserThereIsNoConnection()
        {
            Family.Boot();
            // The test server is disposed before the call so that the send cannot reach it.
            Start.Servers.Diagnostics.Dispose();

            Family.Manager.DiagnosticsManager.SendReportWithUserDialog("lost", confirmation: false).Forget();

            Assert.True(Host.RunUntil(() => FamilyDialog.Shown() != null, 600));
            Assert.Equal("You are not connected to the internet.", FamilyDialog.Message());
        }
    }
}
