// Usage logs and feedback reach the local log and upload services (stubs/Services, run in the test's process): the
// scene loads, the exit answer and the feedback are logged, and the feedback's three files are uploaded; while usage
// data is off, nothing is logged.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Start;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class ServicesTests
    {
        [Fact]
        public void LogsAndFeedbackReachTheServices() => Isolated.Run(() =>
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string folder = Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_DIR"), "services");
            new Thread(() => Services.Program.Main(new[] { url.Split(':')[2], folder })) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("GAME_LOG_URL", url);
            Environment.SetEnvironmentVariable("GAME_UPLOAD_URL", url);
            Host.Boot();
            Run("wait 15");
            // With usage data off, the exit window's answer is not logged.
            Settings.SEND_DATA = 0;
            Run("click Exit", "click Feedback", "click NotEnjoying", "key Escape");
            Settings.SEND_DATA = 1;
            Run("click NewGame", "type ProfileName Tester", "wait 15", "key Escape", "click SaveGame", "key Escape", "click Exit");
            Run("click ConfirmYes", "wait 15", "click Exit", "click Feedback", "click NotEnjoying", "click SendingFeedback");
            Run("type FeedbackText Where is the lathe?", "click SendFeedback");
            // The replies take wall time while frames run faster.
            string logs = Path.Combine(folder, "logs.jsonl"), sent = Path.Combine(folder, "feedback", "Tester");
            for (int i = 0; i < 200 && !(File.Exists(logs) && File.ReadAllText(logs).Contains("\"Feedback\"") && Directory.Exists(sent)
                && Directory.GetFiles(Directory.GetDirectories(sent).Single()).Length == 3); i++)
            {
                Run("wait 0.1");
                Thread.Sleep(50);
            }
            string[] lines = File.ReadAllLines(logs);
            Assert.Contains(lines, l => l.Contains("\"LEVEL\":\"Scene\"") && l.Contains("\"Scene\":\"Workshop\""));
            Assert.Contains(lines, l => l.Contains("\"Scene\":\"MainMenu\""));
            Assert.Single(lines, l => l.Contains("\"QuitLike\":\"no\""));
            Assert.Contains(lines, l => l.Contains("\"LEVEL\":\"Feedback\"") && l.Contains("\"Feedback\":\"Where is the lathe?\""));
            string files = Directory.GetDirectories(sent).Single();
            Assert.Contains("Where is the lathe?", File.ReadAllText(Path.Combine(files, "report.txt")));
            Assert.Contains("<currentProfileName>Tester</currentProfileName>", File.ReadAllText(Path.Combine(files, "profiles.xml")));
            Assert.Contains("<money>1500</money>", File.ReadAllText(Path.Combine(files, "save.xml")));
        });
    }
}
