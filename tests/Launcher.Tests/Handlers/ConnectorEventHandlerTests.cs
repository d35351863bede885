/*
 * Checks which connection events the launcher's ConnectorEventHandler passes on to the appliance,
 * using a RecordingUserSessionsClient whose login state and failure switches each test flips
 * between calls. Each test builds a handler on the shared client and asserts on what was sent or
 * thrown.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Connectors.Contracts;
using Launcher.Tests.Support;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using Xunit;

namespace Launcher.Tests.Handlers
{
    public class ConnectorEventHandlerTests
    {
        /// <summary>
        /// One client per test instance, since xUnit creates a new instance for each test; both the
        /// handler and the test's state changes go through it.
        /// </summary>
        private readonly RecordingUserSessionsClient _appliance = new RecordingUserSessionsClient();

        [Fact]
        public async Task SendsConnectionEndedOnlyWhileTheSessionIsNotFinal()
        {
            var handler = _appliance.CreateHandler();
            await handler.HandleConnectionEnded(new ConnectionEventArgs(Guid.NewGuid()));
            // From here the client reports Aborted, so the second ConnectionEnded must not be sent
            // and Sent keeps only the first.
            _appliance.LoginState = LoginStates.Aborted;
            await handler.HandleConnectionEnded(new ConnectionEventArgs(Guid.NewGuid()));

            Assert.Equal(new[] { "ConnectionEnded" }, _appliance.Sent);
        }

        [Fact]
        public async Task ARefusedEventFailsOnlyWhenTheApplianceShouldHaveTakenIt()
        {
            var handler = _appliance.CreateHandler();
            _appliance.RefuseEvents = true;
            await Assert.ThrowsAsync<HttpRequestException>(() => handler.HandleConnectionFailed(new ConnectionEventArgs(Guid.NewGuid())));

            // With the session Ended, the refused event must not surface as an exception.
            _appliance.LoginState = LoginStates.Ended;
            await handler.HandleConnectionFailed(new ConnectionEventArgs(Guid.NewGuid()));

            // With no session returned at all, the refused send is expected to throw again.
            _appliance.SessionNotFound = true;
            await Assert.ThrowsAsync<HttpRequestException>(() => handler.HandleConnectionFailed(new ConnectionEventArgs(Guid.NewGuid())));
        }
    }
}
