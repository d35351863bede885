/*
 * Runs ConnectorBase through a minimal subclass whose Connect waits on a process state that never
 * changes, while RecordingUserSessionsClient captures what the connector reports to the appliance.
 * A Failed state must fail at once with the default text, an Unknown state must fail on the
 * timeout, and a stop during the wait must be reported as a cancelled session.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Keeps each reported event as text, for example "ConnectionFailed The process
        /// terminated", in Sent.
        /// </summary>
        private readonly RecordingUserSessionsClient _appliance = new RecordingUserSessionsClient();

        [Theory]
        [InlineData(ProcessStates.Failed, "The process terminated")]
        [InlineData(ProcessStates.Unknown, "Timed out waiting for the connection")]
        public async Task WaitForProcessStartFailsWithTheDefaultMessageOrOnTheTimeout(ProcessStates state, string extraInformation)
        {
            await new StateConnector(_appliance, state).StartConnection();

            Assert.Equal(new[] { $"ConnectionFailed {extraInformation}" }, _appliance.Sent);
        }

        [Fact]
        public async Task AStoppedConnectionIsReportedAsCancelledWhileWaiting()
        {
            var connector = new StateConnector(_appliance, ProcessStates.Unknown);
            // Not awaited yet, so StopConnection runs while WaitForProcessStart is still waiting
            // on the Unknown state. Awaiting start afterwards lets the cancelled failure be
            // reported before Sent is checked.
            var start = connector.StartConnection();
            await connector.StopConnection();
            await start;

            Assert.Equal(new[] { $"ConnectionFailed {TextResources.CommonConnector.UserSessionCancelled()}" }, _appliance.Sent);
        }

        private class StateConnector : ConnectorBase
        {
            private readonly ProcessStates _state;

            public StateConnector(RecordingUserSessionsClient appliance, ProcessStates state)
                : base(Guid.NewGuid(), appliance.CreateHandler(), new WindowsConnectorFocusService(), new ConnectorSettings(1000, 100, 0, 0),
                    new ConnectionSettings(new Dictionary<string, string>(), "localhost"), new Credentials("user1", "p", "lab", "", new()),
                    NullLogger<ConnectorBase>.Instance)
            {
                _state = state;
            }

            protected override Task<bool> Initialize() => Task.FromResult(true);
            /// <summary>
            /// The delegate returns the same state on every check, so Failed is seen immediately
            /// and Unknown lasts until the wait gives up or is stopped.
            /// </summary>
            protected override Task<bool> Connect() => WaitForProcessStart(() => new ProcessState(_state));
            /// <summary>
            /// Monitor and Cleanup do nothing, so only the outcome of Connect can produce the
            /// events checked above.
            /// </summary>
            protected override Task Monitor() => Task.CompletedTask;
            protected override Task Cleanup() => Task.CompletedTask;
        }
    }
}
