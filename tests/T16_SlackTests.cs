/*
 * Checks that SendMessage delivers its fields, its file name and the file bytes to the test Slack
 * relay. The test waits up to 600 frames for the response string first.
 */
using System.Collections.Generic;
using System.Text;
using Start;
using UniRx;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class T16_SlackTests
    {
        [Fact]
        public void T16_Slack_MessageWithItsFieldsAndFileReachesTheRelay()
        {
            Family.Boot();
            string response = null;
            // Only the fields, the file name and the bytes are asserted; the second argument is
            // never checked.
            Family.Manager.SlackMessageSender.SendMessage(new Dictionary<string, string> { ["rating"] = "5", ["text"] = "Love the basket" }, "ignored", "log.txt", Encoding.UTF8.GetBytes("frame 42"))
                .Subscribe(r => response = r);

            Assert.True(Host.RunUntil(() => response != null, 600));
            var message = Assert.Single(Start.Servers.SlackRelay.Messages);
            Assert.Equal("5", message.Fields["rating"]);
            Assert.Equal("Love the basket", message.Fields["text"]);
            Assert.Equal("log.txt", message.FileName);
            Assert.Equal("frame 42", Encoding.UTF8.GetString(message.File));
        }
    }
}
