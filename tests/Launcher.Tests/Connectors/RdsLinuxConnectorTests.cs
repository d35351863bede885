using System;
using System.IO;
using System.Threading.Tasks;
using Connectors.Contracts.Connector;
using Connectors.RDS;
using Launcher.Resources;
using Launcher.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Launcher.Tests.Connectors
{
    public class RdsLinuxConnectorTests
    {
        private readonly RecordingEventHandler _events = new RecordingEventHandler();
        private readonly Guid _userSessionId = Guid.NewGuid();

        private IConnector Create(string target, params (string, string)[] parameters) =>
            LauncherServices.Create(_events).GetRequiredService<IRDSConnectorFactory>()
                .Create(_userSessionId, LauncherServices.Connection(target, parameters), LauncherServices.Account());

        [Fact]
        public async Task ConnectsToARealRdpServerAndEndsWhenTheClientExits()
        {
            await Create("127.0.0.1", ("displayConfiguration", "fullscreen"), ("suppressCertWarn", "true")).StartConnection();
            Assert.Equal("succeeded", _events.Next().Kind);

            XWindows.Close(_userSessionId);
            Assert.Equal("ended", _events.Next().Kind);
        }

        [Fact]
        public async Task WritesTheRdpFileForAResolutionAResourceAndAGateway()
        {
            await Create("127.0.0.1:1", ("displayConfiguration", "1024x768"), ("resource", "My App"), ("gateway", "gw.lab")).StartConnection();
            _events.Next();

            var rdpFile = File.ReadAllText(Path.Combine(Path.GetTempPath(), "LoginPI", "RDS", $"{_userSessionId}-127.0.0.1:1.rdp"));
            Assert.Contains("screen mode id:i:1\ndesktopwidth:i:1024\ndesktopheight:i:768", rdpFile);
            Assert.Contains("full address:s:127.0.0.1:1\nusername:s:user1\ndomain:s:lab", rdpFile);
            Assert.Contains("remoteapplicationprogram:s:||My_App", rdpFile);
            Assert.Contains("gatewayhostname:s:gw.lab", rdpFile);
            Assert.DoesNotContain("{", rdpFile);
        }

        [Fact]
        public async Task MapsTheClientsFailureAgainstAClosedPort()
        {
            await Create("127.0.0.1:1", ("displayConfiguration", "fullscreen")).StartConnection();

            var failed = _events.Next();
            Assert.Equal("failed", failed.Kind);
            Assert.Equal(TextResources.RdsConnector.ConnectionFailed("connection transport error"), failed.Args.ExtraInformation);
        }
    }
}
