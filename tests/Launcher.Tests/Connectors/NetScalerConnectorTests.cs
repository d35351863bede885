using System;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.NetScaler;
using Launcher.Resources;
using Launcher.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Launcher.Tests.Connectors
{
    public class NetScalerConnectorTests
    {
        private readonly RecordingEventHandler _events = new RecordingEventHandler();
        private readonly Guid _userSessionId = Guid.NewGuid();

        private Task Start(string resource, string password = "Passw0rd") =>
            LauncherServices.Create(_events).GetRequiredService<INetScalerConnectorFactory>()
                .Create(_userSessionId, LauncherServices.Connection(ApplianceHost.Url.ToString(), ("resource", resource), ("displayConfiguration", "fullscreen")),
                    LauncherServices.Account(password))
                .StartConnection();

        [Fact]
        public async Task OpensThePublishedAppThroughTheGatewayAndEndsWhenItsWindowCloses()
        {
            await Start("Notepad");

            var type = _events.Next();
            Assert.Equal(("type", RemoteSessionTypes.CitrixPublishedApp), (type.Kind, type.Args.RemoteSessionType));
            Assert.Equal("succeeded", _events.Next().Kind);

            XWindows.Close(_userSessionId);
            Assert.Equal("ended", _events.Next().Kind);
        }

        [Fact]
        public async Task ReportsARefusedLogon()
        {
            await Start("Notepad", "wrong");

            Assert.Equal(TextResources.NetScalerConnector.WrongCredentials(), _events.Next().Args.ExtraInformation);
        }

        [Fact]
        public async Task ReportsAnUnknownResource()
        {
            await Start("Unknown");

            Assert.Equal(TextResources.NetScalerConnector.NoAvailableResource("Unknown"), _events.Next().Args.ExtraInformation);
        }
    }
}
