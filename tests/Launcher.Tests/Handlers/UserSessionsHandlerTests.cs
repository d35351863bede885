/*
 * Drives UserSessionsHandler through a session's lifecycle, with the test class itself serving as
 * the connector factory, connector, session helper, session service and work queue. Each of those
 * calls goes through Record, which logs a short name into _calls, so the tests assert on the exact
 * order the handler used them. Queued work is kept in _work and run by hand, so a request only
 * proceeds when a test dequeues it. _failingCall makes one named call fail, to check that a
 * failure leaves the session usable for its next call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Launcher.Handlers;
using Launcher.Handlers.Helpers;
using Launcher.Services;
using Launcher.Services.ActivityViewModel;
using Launcher.Services.Session;
using Launcher.Services.Shutdown;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Launcher.Tests.Handlers
{
    public class UserSessionsHandlerTests : IConnectorFactory, IConnector, IUserSessionHelper, ISessionService, IUserSessionQueue
    {
        private readonly List<string> _calls = new List<string>();
        /// <summary>
        /// IUserSessionQueue.Start does nothing, so nothing here runs unless a test dequeues and
        /// awaits it.
        /// </summary>
        private readonly Queue<Func<Task>> _work = new Queue<Func<Task>>();
        private readonly UserSessionsHandler _handler;
        private readonly Guid _userSessionId = Guid.NewGuid();
        /// <summary>
        /// Name of the call that Record fails with an InvalidOperationException; null lets every
        /// call succeed.
        /// </summary>
        private string _failingCall;

        public UserSessionsHandlerTests()
        {
            // Passes `this` for every role the test class implements; the monitor, black list and
            // shutdown service are real instances.
            _handler = new UserSessionsHandler(new ActivityViewModel(NullLogger<ActivityViewModel>.Instance), this, new WindowsConnectorFocusService(), this, this,
                new AsyncMonitor<Guid>(), new BlackListService<Guid>(), new ShutdownService(), this, NullLogger<UserSessionsHandler>.Instance);
        }

        [Fact]
        public async Task StartsLogsOffAndAbortsTheRequestedConnection()
        {
            await _handler.OnConnectionRequest(_userSessionId);
            // OnConnectionRequest only enqueues; running the queued work is what records
            // "received" and "start".
            await _work.Dequeue()();
            await _handler.OnSessionEnded(_userSessionId);
            await _handler.OnRequestEnded(_userSessionId);

            Assert.Equal(new[] { "received", "start", "logoff", "ended", "stop" }, _calls);
        }

        [Fact]
        public async Task AnAbortBeforeTheRequestDropsTheRequest()
        {
            // The end arrives first, so "ended" is recorded and the request that follows records
            // nothing when its work runs.
            await _handler.OnRequestEnded(_userSessionId);
            await _handler.OnConnectionRequest(_userSessionId);
            await _work.Dequeue()();

            Assert.Equal(new[] { "ended" }, _calls);
        }

        [Fact]
        public async Task AFailedLogoffOrEndLeavesTheSessionFreeForItsNextCall()
        {
            await _handler.OnConnectionRequest(_userSessionId);
            await _work.Dequeue()();

            _failingCall = "logoff";
            // Task.Run with a 5 second WaitAsync turns a session left locked after the failure
            // into a timeout rather than a hung test.
            await Assert.ThrowsAsync<InvalidOperationException>(() => Task.Run(() => _handler.OnSessionEnded(_userSessionId)).WaitAsync(TimeSpan.FromSeconds(5)));
            _failingCall = "ended";
            await Assert.ThrowsAsync<InvalidOperationException>(() => Task.Run(() => _handler.OnRequestEnded(_userSessionId)).WaitAsync(TimeSpan.FromSeconds(5)));
            _failingCall = null;
            // The expected calls show "ended" twice (failed, then retried) and "stop" only after
            // the successful end.
            await Task.Run(() => _handler.OnRequestEnded(_userSessionId)).WaitAsync(TimeSpan.FromSeconds(5));

            Assert.Equal(new[] { "received", "start", "logoff", "ended", "ended", "stop" }, _calls);
        }

        [Fact]
        public async Task AFailedReceiveLeavesTheSessionFreeForItsEnd()
        {
            _failingCall = "received";
            await _handler.OnConnectionRequest(_userSessionId);
            // The receive fails inside the queued work, so "start" is never recorded.
            await Assert.ThrowsAsync<InvalidOperationException>(() => _work.Dequeue()());
            _failingCall = null;
            await Task.Run(() => _handler.OnRequestEnded(_userSessionId)).WaitAsync(TimeSpan.FromSeconds(5));

            Assert.Equal(new[] { "received", "ended" }, _calls);
        }

        [Fact]
        public async Task TheMonitorKeepsAThirdCallerOutWhileTheSecondHoldsIt()
        {
            var monitor = new AsyncMonitor<Guid>();
            monitor.Enter(_userSessionId);
            // The second Enter has to wait until the first caller exits.
            var second = Task.Run(() => monitor.Enter(_userSessionId));
            await Task.Delay(200);
            monitor.Exit(_userSessionId);
            await second.WaitAsync(TimeSpan.FromSeconds(5));

            // Once the second caller holds the monitor, a third Enter must still be waiting after
            // 200 ms.
            var third = Task.Run(() => monitor.Enter(_userSessionId));
            await Task.Delay(200);
            Assert.False(third.IsCompleted);
            monitor.Exit(_userSessionId);
            await third.WaitAsync(TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Every session gets this same connector, whatever its settings.
        /// </summary>
        IConnector IConnectorFactory.Create(Guid userSessionId, ISessionSettings sessionSettings) => this;

        /// <summary>
        /// A minimal "custom" session; the handler only needs settings to exist.
        /// </summary>
        Task<ISessionSettings> ISessionService.GetSessionSettings(Guid userSessionId) =>
            Task.FromResult<ISessionSettings>(new SessionSettings("custom", new ConnectionSettings(new Dictionary<string, string>(), "localhost"),
                new Credentials("user1", "p", "lab", "", new()), "test"));

        Task IConnector.StartConnection() => Record("start");
        Task IConnector.StopConnection() => Record("stop");
        Task IConnector.OnLoggingOff() => Record("logoff");
        Task IUserSessionHelper.OnUserSessionReceived(Guid userSessionId) => Record("received");
        Task IUserSessionHelper.OnUserSessionEnded(Guid userSessionId) => Record("ended");
        /// <summary>
        /// Reports every session as still live, so nothing is skipped for that reason.
        /// </summary>
        Task<bool> IUserSessionHelper.IsUserSessionEnded(Guid userSessionId) => Task.FromResult(false);
        void IUserSessionQueue.Enqueue(Func<Task> work) => _work.Enqueue(work);
        void IUserSessionQueue.Start() { }

        private Task Record(string call)
        {
            _calls.Add(call);
            return call == _failingCall ? Task.FromException(new InvalidOperationException(call)) : Task.CompletedTask;
        }
    }
}
