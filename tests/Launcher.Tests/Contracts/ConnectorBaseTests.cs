using System;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Launcher.Resources;
using Launcher.Services;
using Launcher.Tests.Support;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Launcher.Tests.Contracts
{
    public class ConnectorBaseTests
    {
        private readonly RecordingEventHandler _events = new RecordingEventHandler();

        [Theory]
        [InlineData(ProcessStates.Ready, null, "succeeded", null)]
        [InlineData(ProcessStates.Failed, "Access denied", "failed", "Access denied")]
        [InlineData(ProcessStates.Failed, null, "failed", "The process terminated")]
        [InlineData(ProcessStates.Unknown, null, "failed", "Timed out waiting for the connection")]
        public async Task WaitForProcessStartReportsWhatTheProcessStateSays(ProcessStates state, string error, string kind, string extraInformation)
        {
            await new StateConnector(_events, new ProcessState(state, error)).StartConnection();

            var reported = _events.Next();
            Assert.Equal((kind, extraInformation), (reported.Kind, reported.Args.ExtraInformation));
        }

        [Fact]
        public async Task AStoppedConnectionIsReportedAsCancelledWhileWaiting()
        {
            var connector = new StateConnector(_events, new ProcessState(ProcessStates.Unknown));
            var start = connector.StartConnection();
            await connector.StopConnection();
            await start;

            Assert.Equal(TextResources.CommonConnector.UserSessionCancelled(), _events.Next().Args.ExtraInformation);
        }

        [Theory]
        [InlineData("lab", @"lab\user1")]
        [InlineData("lab.local", "user1@lab.local")]
        public void TheFullNameIsDomainUserUnlessTheDomainHasADot(string domain, string fullName)
        {
            Assert.Equal(fullName, new Credentials("user1", "p", domain, "", new()).ToFullNameString());
        }

        private class StateConnector : ConnectorBase
        {
            private readonly ProcessState _state;

            public StateConnector(IConnectorEventHandler events, ProcessState state)
                : base(Guid.NewGuid(), events, new WindowsConnectorFocusService(), new ConnectorSettings(1000, 100, 0, 0),
                    LauncherServices.Connection("localhost"), LauncherServices.Account(), NullLogger<ConnectorBase>.Instance)
            {
                _state = state;
            }

            protected override Task<bool> Initialize() => Task.FromResult(true);
            protected override Task<bool> Connect() => WaitForProcessStart(() => _state);
            protected override Task Monitor() => Task.CompletedTask;
            protected override Task Cleanup() => Task.CompletedTask;
        }
    }
}
