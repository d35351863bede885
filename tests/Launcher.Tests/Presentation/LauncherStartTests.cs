using System;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Launcher.Console;
using Launcher.Services.Shutdown;
using Launcher.Tests.Support;
using Xunit;

namespace Launcher.Tests.Presentation
{
    public class LauncherStartTests
    {
        private static readonly object Account = new { username = "user1", password = "Passw0rd", domain = "lab", email = "user1@lab" };

        [Fact]
        public async Task StartsAgainstTheApplianceAndServesItsRequests()
        {
            Environment.SetEnvironmentVariable("ServerUrl", ApplianceHost.Url.ToString().TrimEnd('/'));
            Environment.SetEnvironmentVariable("Settings__LauncherSecret", ApplianceHost.Secret);
            Environment.SetEnvironmentVariable("Settings__LauncherName", "start-test");
            Exception error = null;
            var run = new LinuxLauncherRunner().Run(ex => error = ex);

            // Registered, hub connected: a requested session goes through to its events at the appliance.
            var ended = await ApplianceHost.RequestSessionWhenRegistered("start-test",
                new { connectorType = "custom", target = "localhost", parameters = new { commandLine = "/bin/sh -c \"exit 0\"" }, account = Account, environment = "test" });
            var session = await Until(ended, s => s.GetProperty("loginState").GetString() == "Ended");
            Assert.Equal(new[] { "SessionReceived", "ConnectionEnded" }, session.GetProperty("events").EnumerateArray().Select(e => e.GetProperty("event").GetString()));

            // An abort stops the running connection and takes it off the launcher's load.
            var marker = $"60.{Environment.TickCount & 0xFFFF}";
            var running = await ApplianceHost.RequestSession(new
            {
                connectorType = "custom", target = "localhost", parameters = new { commandLine = $"/bin/sleep {marker}" }, account = Account, environment = "test"
            });
            await Until(running, _ => IsRunning(marker));
            await ApplianceHost.Client.PostAsync(new Uri(ApplianceHost.Url, $"control/user-sessions/{running}/abort"), null);
            await Until(running, _ => !IsRunning(marker));
            var launcher = (await ApplianceHost.Get("control/launchers")).EnumerateArray().Single(l => l.GetProperty("name").GetString() == "start-test");
            Assert.Equal(1, launcher.GetProperty("userSessions").GetInt32());

            ShutdownService.Instance.Shutdown(false);
            await run;
            Assert.Null(error);
        }

        private static bool IsRunning(string marker)
        {
            using var pgrep = Process.Start(new ProcessStartInfo("pgrep", $"-f \"sleep {marker}\"") { RedirectStandardOutput = true });
            pgrep.WaitForExit();
            return pgrep.ExitCode == 0;
        }

        private static async Task<JsonElement> Until(Guid userSessionId, Func<JsonElement, bool> condition)
        {
            for (var i = 0; i < 100; i++)
            {
                var session = await ApplianceHost.Get($"control/user-sessions/{userSessionId}");
                if (condition(session))
                {
                    return session;
                }

                await Task.Delay(200);
            }

            throw new TimeoutException($"User session {userSessionId} did not get there");
        }
    }
}
