using System;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.StoreFront;
using Launcher.Resources;
using Launcher.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Launcher.Tests.Connectors
{
    public class StoreFrontConnectorTests
    {
        private readonly RecordingEventHandler _events = new RecordingEventHandler();
        private readonly Guid _userSessionId = Guid.NewGuid();

        private Task Start(string resource, string password = "Passw0rd") =>
            LauncherServices.Create(_events).GetRequiredService<IStoreFrontConnectorFactory>()
                .Create(_userSessionId, LauncherServices.Connection(new Uri(ApplianceHost.Url, "Citrix/Store").ToString(),
                    ("resource", resource), ("displayConfiguration", "800x600")), LauncherServices.Account(password))
                .StartConnection();

        [Fact]
        public async Task OpensTheResourceInTheCitrixClientAndEndsWhenItsWindowCloses()
        {
            await Start("Desktop");

            var type = _events.Next();
            Assert.Equal(("type", RemoteSessionTypes.DesktopSession), (type.Kind, type.Args.RemoteSessionType));
            Assert.Equal("succeeded", _events.Next().Kind);

            XWindows.Close(_userSessionId);
            Assert.Equal("ended", _events.Next().Kind);
        }

        [Fact]
        public async Task ReportsWrongCredentials()
        {
            await Start("Desktop", "wrong");

            Assert.Equal(TextResources.StoreFrontConnector.WrongCredentials(), _events.Next().Args.ExtraInformation);
        }

        [Fact]
        public async Task ReportsAnUnknownResource()
        {
            await Start("Unknown");

            Assert.Equal(TextResources.StoreFrontConnector.RequiredResourceNotFound("Unknown"), _events.Next().Args.ExtraInformation);
        }
    }
}
