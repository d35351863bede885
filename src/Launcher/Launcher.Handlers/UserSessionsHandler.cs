/*
 * Handles launcher hub requests to start, log off and end user sessions, keeping one connector per
 * session. A connection request is queued, and the queued work loads the session settings, builds
 * a connector, registers the session and starts the connection. Logoff and end requests act on the
 * stored connector. Steps that touch a session's state run under a per-session monitor, so that
 * start and end for the same id do not interleave. When an end arrives before its start has
 * registered a connector, the id is blacklisted and the later start is dropped. Work pauses while
 * the hub connection is marked invalid, and new requests are ignored once shutdown has begun.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Launcher.Handlers.Helpers;
using Launcher.Resources;
using Launcher.Services;
using Launcher.Services.ActivityViewModel;
using Launcher.Services.Session;
using Launcher.Services.Shutdown;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using Microsoft.Extensions.Logging;

namespace Launcher.Handlers
{
    public class UserSessionsHandler : IUserSessionsHandler
    {
        #region Private Fields

        private readonly IActivityViewModel _activityViewModel;
        private readonly IConnectorFactory _connectorFactory;
        private readonly IConnectorFocusService _connectorFocusService;
        private readonly IUserSessionHelper _userSessionHelper;
        private readonly ISessionService _sessionService;
        private readonly IAsyncMonitor<Guid> _asyncMonitor;
        private readonly IBlackListService<Guid> _blackList;        
        private readonly IShutdownService _lifecycle;
        private readonly IUserSessionQueue _userSessionQueue;
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the connector for each session id. StartConnection adds an entry, and
        /// RemoveConnector drops it once StopConnection succeeds.
        /// </summary>
        private readonly IDictionary<Guid, IConnector> _connectors = new ConcurrentDictionary<Guid, IConnector>();        

        #endregion

        #region Public Properties

        /// <summary>
        /// Starts as true. While it is false, each hub-triggered operation waits in one-second
        /// steps.
        /// </summary>
        public bool LauncherHubConnectionIsValid { get; set; } = true;

        #endregion

        #region Constructor

        public UserSessionsHandler(
            IActivityViewModel activityViewModel,
            IConnectorFactory connectorFactory,
            IConnectorFocusService connectorFocusService,
            IUserSessionHelper userSessionHelper,
            ISessionService sessionService,
            IAsyncMonitor<Guid> asyncMonitor,
            IBlackListService<Guid> blackList,            
            IShutdownService lifecycle,
            IUserSessionQueue userSessionQueue,
            ILogger<UserSessionsHandler> logger)
        {
            this._activityViewModel = activityViewModel ?? throw new ArgumentNullException(nameof(activityViewModel));
            this._connectorFactory = connectorFactory ?? throw new ArgumentNullException(nameof(connectorFactory));
            this._connectorFocusService = connectorFocusService ??
                                          throw new ArgumentNullException(nameof(connectorFocusService));
            this._userSessionHelper = userSessionHelper ?? throw new ArgumentNullException(nameof(userSessionHelper));
            this._sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));
            this._asyncMonitor = asyncMonitor ?? throw new ArgumentNullException(nameof(asyncMonitor));
            this._blackList = blackList ?? throw new ArgumentNullException(nameof(blackList));            
            this._lifecycle = lifecycle ?? throw new ArgumentNullException(nameof(lifecycle));
            this._userSessionQueue = userSessionQueue ?? throw new ArgumentNullException(nameof(userSessionQueue));
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        #endregion

        #region Public Methods

        public Task OnConnectionRequest(Guid userSessionId)
        {
            // Rejected with an exception before anything is queued.
            if (userSessionId == Guid.Empty)
            {
                throw new ArgumentException("UserSessionId cannot be empty");
            }

            // During shutdown the request is dropped silently, and the caller still gets a
            // completed task.
            if (!this._lifecycle.IsShuttingDown)
            {
                // Only the work is queued. The returned task completes at once, so errors from
                // StartConnection do not surface through it.
                this._userSessionQueue.Enqueue(
                    () => this.StartConnection(userSessionId)); // We want to enqueue.
            }

            return Task.CompletedTask;
        }

        public async Task OnSessionEnded(Guid userSessionId)
        {            
            if (userSessionId == Guid.Empty)
            {
                throw new ArgumentException("userSessionId");
            }

            if (this._lifecycle.IsShuttingDown)
            {
                return;
            }

            // Waits before logging or locking, so nothing is done while the hub is unusable.
            await this.WaitForValidLauncherHubConnection();

            this._logger.LogInformation(TextResources.Launcher.OnLoggingOff(userSessionId));
            // Serialises with the start and end handling for the same session.
            this._asyncMonitor.Enter(userSessionId);
            try
            {
                // A missing connector here only logs a warning. Unlike an end request, it adds no
                // blacklist entry.
                if (this._connectors.TryGetValue(userSessionId, out var connector))
                {
                    await connector.OnLoggingOff();
                }
                else
                {
                    this._logger.LogWarning(TextResources.Launcher.ConnectorNotFoundOnLoggingOff(userSessionId));
                }
            }
            finally
            {
                this._asyncMonitor.Exit(userSessionId);
            }
        }

        public async Task OnRequestEnded(Guid userSessionId)
        {
            if (userSessionId == Guid.Empty)
            {
                throw new ArgumentException("userSessionId");
            }

            if (this._lifecycle.IsShuttingDown)
            {
                return;
            }

            await this.WaitForValidLauncherHubConnection();
            this._logger.LogInformation(TextResources.Launcher.OnUserSessionEnded(userSessionId));
            this._asyncMonitor.Enter(userSessionId);
            try
            {
                // The order is: release the load balancer entry, update the view, then stop and
                // drop the connector, all while the session's monitor is held.
                await this._userSessionHelper.OnUserSessionEnded(userSessionId);
                this._activityViewModel.UserSessionEnded(userSessionId);
                await this.RemoveConnector(userSessionId);
            }
            finally
            {
                this._asyncMonitor.Exit(userSessionId);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs from the queue. It throws when the session has no settings or no connector matches
        /// its type. Both checks happen before the monitor is entered, so no lock is held when they
        /// throw.
        /// </summary>
        private async Task StartConnection(Guid userSessionId)
        {
            await this.WaitForValidLauncherHubConnection();
            var sessionSettings = await this._sessionService.GetSessionSettings(userSessionId);

            if (sessionSettings == null)
            {
                throw new ArgumentException(TextResources.Launcher.SessionSettingsNotFound(userSessionId),
                    nameof(userSessionId));
            }

            this._logger.LogInformation(TextResources.Launcher.OnUserSession(userSessionId, sessionSettings.Environment));

            var connector = this._connectorFactory.Create(userSessionId, sessionSettings);
            if (connector == null)
            {
                throw new InvalidOperationException(
                    TextResources.Launcher.ConnectorNotFound(sessionSettings.ConnectorType));
            }            
                        
            // Entered only after the connector exists, so the blacklist check and the registration
            // happen as one step with respect to OnRequestEnded.
            this._asyncMonitor.Enter(userSessionId);
            // Remove returns true when an end has already arrived for this id. In that case the
            // entry is consumed, and the session is neither registered nor started.
            if (!this._blackList.Remove(userSessionId))
            {
                try
                {
                    // OnUserSessionReceived logs its own errors and returns normally, so
                    // registration continues after a failure there.
                    await this._userSessionHelper.OnUserSessionReceived(userSessionId);
                    // Stored before the monitor is released, so a following end request finds the
                    // connector and stops it instead of blacklisting the id.
                    this._connectors[userSessionId] = connector;            
                    this._activityViewModel.AddUserSession(new ActiveUserSession(userSessionId,
                        sessionSettings.Environment,
                        sessionSettings.Credentials.ToFullNameString(),
                        DateTime.Now));
                }
                finally
                {
                    this._asyncMonitor.Exit(userSessionId);
                }

                // Started outside the monitor, so a long connection start does not block logoff or
                // end for the same session.
                await connector.StartConnection();
            }
            else
            {
                // The blacklist entry was consumed by Remove, so only this one start is skipped.
                this._asyncMonitor.Exit(userSessionId);
            }

        }

        /// <summary>
        /// Called while the session's monitor is held by OnRequestEnded.
        /// </summary>
        private async Task RemoveConnector(Guid userSessionId)
        {
            if (this._connectors.TryGetValue(userSessionId, out var connector))
            {
                // The window is removed and the message logged even if stopping fails below.
                this._connectorFocusService.RemoveConnectorWindow(userSessionId);
                this._logger.LogInformation(TextResources.Launcher.UserSessionEnded(userSessionId));
                try
                {
                    // If StopConnection throws, the connector stays in the map, and the error is
                    // logged and not rethrown.
                    await connector.StopConnection();
                    this._connectors.Remove(userSessionId);
                }
                catch (Exception e)
                {
                    this._logger.LogWarning(TextResources.Launcher.ErrorWhenAbortingConnection(e.Message));
                }
            }
            else
            {
                // With no connector yet, the start has not registered this session. Blacklisting
                // lets StartConnection skip it. For example, an end for an id that is still queued
                // adds the id here, and the later start removes it and returns.
                this._blackList.Add(userSessionId);
                this._logger.LogWarning(TextResources.Launcher.ConnectorNotFoundOnAbort(userSessionId));
            }
        }
        
        
        private async Task WaitForValidLauncherHubConnection()
        {            
            // Polls once a second, with no upper limit, until the flag is set back to true.
            while (!this.LauncherHubConnectionIsValid)
            {
                this._logger.LogInformation(TextResources.Launcher.WaitForReconnectComplete());
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
        }

        #endregion
    }
}
