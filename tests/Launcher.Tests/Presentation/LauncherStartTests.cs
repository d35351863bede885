using System;
using System.Linq;
using System.Threading.Tasks;
using Launcher.Tests.Support;
using Xunit;
using static Launcher.Tests.Support.LauncherFixture;

namespace Launcher.Tests.Presentation
{
    /// <summary>The launcher as Program starts it: registered and on the hub (the fixture's first request went through), its aborts and requests.</summary>
    [Collection(nameof(LauncherCollection))]
    public class LauncherStartTests
    {
        [Fact]
        public async Task RegistersWithTheApplianceUnderItsNameAndVersion()
        {
            var launchers = await ApplianceHost.Get("control/launchers");

            Assert.Contains(launchers.EnumerateArray(), l => l.GetProperty("name").GetString() == Name && l.GetProperty("version").GetString() == "1.0.0");
        }

        [Fact]
        public async Task AnAbortStopsTheRunningConnectionAndTakesItOffTheLoad()
        {
            var marker = $"60.{Environment.TickCount & 0xFFFF}";
            var id = await Request("custom", "localhost", new { commandLine = $"/bin/sleep {marker}" });
            await Connected(id);
            var load = await Load();

            await ApplianceHost.Client.PostAsync(new Uri(ApplianceHost.Url, $"control/user-sessions/{id}/abort"), null);
            await Until(() => Task.FromResult(Run("pgrep", $"-f \"sleep {marker}\"") != 0));

            Assert.Equal(load - 1, await Load());
        }

        [Fact]
        public async Task AnUnknownConnectorTypeGetsNoSessionReceived()
        {
            var unknown = await Request("citrix-classic", "localhost", new { });
            // The launcher takes its requests one at a time: once the next one is received, the unknown one is done.
            await WhenIn(await Request("custom", "localhost", new { commandLine = "/bin/true" }), "Ended");

            var session = await Session(unknown);
            Assert.Equal(("Pending", 0), (session.GetProperty("loginState").GetString(), Events(session).Length));
        }
    }
}
