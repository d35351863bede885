using System;
using System.Threading.Tasks;
using Connectors.Contracts.Connector;
using Connectors.Horizon;
using Launcher.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Launcher.Tests.Connectors
{
    public class HorizonConnectorTests
    {
        static HorizonConnectorTests()
        {
            Environment.SetEnvironmentVariable("PATH", LauncherServices.Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        private readonly RecordingEventHandler _events = new RecordingEventHandler();

        private IConnector Create(string server) =>
            LauncherServices.Create(_events).GetRequiredService<IHorizonConnectorFactory>()
                .Create(Guid.NewGuid(), LauncherServices.Connection(server, ("resource", "Desktop")), LauncherServices.Account());

        [Fact]
        public async Task SucceedsWhileTheClientRunsAndEndsWhenItExits()
        {
            var connector = Create("https://horizon.lab");
            await connector.StartConnection();
            Assert.Equal("succeeded", _events.Next().Kind);

            await connector.StopConnection();
            Assert.Equal("ended", _events.Next().Kind);
        }

        [Fact]
        public async Task FailsWithWhatTheClientPrintsWhenItExitsEarly()
        {
            await Create(" ").StartConnection();

            var failed = _events.Next();
            Assert.Equal("failed", failed.Kind);
            Assert.Equal("vmware-view: no server given (--serverURL)", failed.Args.ExtraInformation);
        }
    }
}
