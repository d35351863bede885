using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Connectors.Contracts;
using Launcher.Handlers.Helpers;
using Launcher.Services.ActivityViewModel;
using LoginPi.LoginEnterprise.Client;
using LoginPi.LoginEnterprise.Contracts.Runtime;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Launcher.Tests.Handlers
{
    public class ConnectorEventHandlerTests : IUserSessionsClient
    {
        private readonly List<string> _sent = new List<string>();
        private readonly ConnectorEventHandler _handler;
        private readonly UserSessionEventsHelper _eventsHelper;
        private LoginStates _loginState = LoginStates.Connecting;
        private bool _refuseEvents;

        public ConnectorEventHandlerTests()
        {
            var activity = new ActivityViewModel(NullLogger<ActivityViewModel>.Instance);
            _eventsHelper = new UserSessionEventsHelper(this, activity, NullLogger<UserSessionEventsHelper>.Instance);
            _handler = new ConnectorEventHandler(_eventsHelper, this, NullLogger<ConnectorEventHandler>.Instance, activity);
        }

        [Fact]
        public async Task ReportsTheRemoteSessionTypeAsTheAppliancesConnectionType()
        {
            await _handler.HandleRemoteSessionTypeDetected(new ConnectionEventArgs(Guid.NewGuid()) { RemoteSessionType = RemoteSessionTypes.Desktop });
            await _handler.HandleRemoteSessionTypeDetected(new ConnectionEventArgs(Guid.NewGuid()) { RemoteSessionType = RemoteSessionTypes.Application });

            Assert.Equal(new[] { "RemoteSessionType=CitrixDesktopSession", "RemoteSessionType=CitrixPublishedApp" }, _sent);
        }

        [Fact]
        public async Task SendsConnectionEndedOnlyWhileTheSessionIsNotFinal()
        {
            await _handler.HandleConnectionEnded(new ConnectionEventArgs(Guid.NewGuid()));
            _loginState = LoginStates.Aborted;
            await _handler.HandleConnectionEnded(new ConnectionEventArgs(Guid.NewGuid()));

            Assert.Equal(new[] { "ConnectionEnded" }, _sent);
        }

        [Fact]
        public async Task ARefusedEventFailsOnlyWhenTheApplianceShouldHaveTakenIt()
        {
            _refuseEvents = true;
            await Assert.ThrowsAsync<HttpRequestException>(() => _handler.HandleConnectionFailed(new ConnectionEventArgs(Guid.NewGuid())));

            _loginState = LoginStates.Ended;
            await _handler.HandleConnectionFailed(new ConnectionEventArgs(Guid.NewGuid()));
        }

        Task<UserSession> IUserSessionsClient.GetUserSessionByIdAsync(Guid userSessionId) =>
            Task.FromResult(new UserSession { Id = userSessionId, LoginState = _loginState });

        Task IUserSessionsClient.AddUserSessionEventAsync(Guid userSessionId, NewUserSessionEvent userSessionEvent)
        {
            if (_refuseEvents)
            {
                throw new HttpRequestException("409");
            }

            _sent.Add(userSessionEvent.Event.ToString());
            return Task.CompletedTask;
        }

        Task IUserSessionsClient.AddPropertiesAsync(Guid userSessionId, Property[] properties)
        {
            _sent.Add($"{properties[0].PropertyId}={properties[0].Value}");
            return Task.CompletedTask;
        }
    }
}
