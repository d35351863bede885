using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Custom;
using Connectors.Horizon;
using Connectors.NetScaler;
using Connectors.RDS;
using Connectors.StoreFront;
using Launcher.Handlers;
using Launcher.Handlers.Helpers;
using Launcher.Resources;
using Launcher.Services;
using Launcher.Services.ActivityViewModel;
using Launcher.Services.Session;
using Launcher.Services.Shutdown;
using Launcher.Tests.Support;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Launcher.Tests.Handlers
{
    public class UserSessionsHandlerTests : IConnectorFactory, IUserSessionHelper, ISessionService, IUserSessionQueue
    {
        private readonly List<string> _calls = new List<string>();
        private readonly Queue<Func<Task>> _work = new Queue<Func<Task>>();
        private readonly UserSessionsHandler _handler;
        private readonly Guid _userSessionId = Guid.NewGuid();
        private string _connectorType = "custom";

        public UserSessionsHandlerTests()
        {
            _handler = new UserSessionsHandler(new ActivityViewModel(NullLogger<ActivityViewModel>.Instance), this, new WindowsConnectorFocusService(), this, this,
                new AsyncMonitor<Guid>(), new BlackListService<Guid>(), new ShutdownService(), this, NullLogger<UserSessionsHandler>.Instance);
        }

        [Fact]
        public async Task StartsLogsOffAndAbortsTheRequestedConnection()
        {
            await _handler.OnConnectionRequest(_userSessionId);
            await _work.Dequeue()();
            await _handler.OnSessionEnded(_userSessionId);
            await _handler.OnRequestEnded(_userSessionId);

            Assert.Equal(new[] { "received", "start", "logoff", "ended", "stop" }, _calls);
        }

        [Fact]
        public async Task AnAbortBeforeTheRequestDropsTheRequest()
        {
            await _handler.OnRequestEnded(_userSessionId);
            await _handler.OnConnectionRequest(_userSessionId);
            await _work.Dequeue()();

            Assert.Equal(new[] { "ended" }, _calls);
        }

        [Fact]
        public async Task AnUnknownConnectorTypeIsReportedAsNotFound()
        {
            _connectorType = "citrix-classic";
            await _handler.OnConnectionRequest(_userSessionId);

            var error = await Assert.ThrowsAsync<InvalidOperationException>(_work.Dequeue());
            Assert.Equal(TextResources.Launcher.ConnectorNotFound("citrix-classic"), error.Message);
        }

        // The first commit's ConnectorFactory decides which connector a type gets.
        IConnector IConnectorFactory.Create(Guid userSessionId, ISessionSettings sessionSettings)
        {
            var factory = new TypedFactory(_calls);
            return new ConnectorFactory(factory, factory, factory, factory, factory).Create(userSessionId, sessionSettings);
        }

        Task<ISessionSettings> ISessionService.GetSessionSettings(Guid userSessionId) =>
            Task.FromResult<ISessionSettings>(new SessionSettings(_connectorType, LauncherServices.Connection("localhost"), LauncherServices.Account(), "test"));

        Task IUserSessionHelper.OnUserSessionReceived(Guid userSessionId) => Record("received");
        Task IUserSessionHelper.OnUserSessionEnded(Guid userSessionId) => Record("ended");
        Task<bool> IUserSessionHelper.IsUserSessionEnded(Guid userSessionId) => Task.FromResult(false);
        void IUserSessionQueue.Enqueue(Func<Task> work) => _work.Enqueue(work);
        void IUserSessionQueue.Start() { }

        private Task Record(string call)
        {
            _calls.Add(call);
            return Task.CompletedTask;
        }

        private class TypedFactory : ICustomConnectorFactory, IHorizonConnectorFactory, IStoreFrontConnectorFactory, INetScalerConnectorFactory, IRDSConnectorFactory, IConnector
        {
            private readonly List<string> _calls;

            public TypedFactory(List<string> calls) => _calls = calls;

            public IConnector Create(Guid userSessionId, IConnectionSettings settings, ICredentials credentials) => this;
            public Task StartConnection() => Record("start");
            public Task StopConnection() => Record("stop");
            public Task OnLoggingOff() => Record("logoff");

            private Task Record(string call)
            {
                _calls.Add(call);
                return Task.CompletedTask;
            }
        }
    }
}
