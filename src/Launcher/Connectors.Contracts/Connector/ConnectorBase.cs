/*
 * Runs a remote connection through a fixed lifecycle that subclasses fill in: Initialize, then
 * Connect, then Monitor, with Cleanup after a failed step or on stop. Outcomes go to the event
 * handler as ConnectionEventArgs carrying the session id, and new windows go to the focus service.
 * StopConnection and the waiting loop share one cancellation source, so a stop during start-up
 * cuts the start sequence short. Exceptions from the abstract steps are caught, logged and
 * reported as failure events instead of propagating out of the lifecycle methods.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Connectors.Contracts.Settings;
using Launcher.OS.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.Contracts.Connector
{
    public abstract class ConnectorBase : IConnector
    {
        private readonly IConnectorEventHandler _connectorEventHandler;
        private readonly IConnectorFocusService _connectorFocusService;
        /// <summary>
        /// Cancelled only by StopConnection; StartConnection and WaitForProcessStart poll it rather
        /// than passing a token down.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly ILogger _logger;

        protected IConnectionSettings ConnectionSettings { get; }
        protected ICredentials Credentials { get; }
        protected Guid UserSessionId { get; }
        protected ConnectorSettings ConnectorSettings { get; }

        /// <summary>
        /// Every dependency except the session id is required; a null one throws
        /// ArgumentNullException before any connection work starts.
        /// </summary>
        protected ConnectorBase(Guid userSessionId,
            IConnectorEventHandler connectorEventHandler,
            IConnectorFocusService connectorFocusService,
            ConnectorSettings connectorSettings,
            IConnectionSettings connectionSettings,
            ICredentials credentials,
            ILogger<ConnectorBase> logger)
        {
            UserSessionId = userSessionId;
            _connectorEventHandler = connectorEventHandler ?? throw new ArgumentNullException(nameof(connectorEventHandler));
            _connectorFocusService = connectorFocusService ?? throw new ArgumentNullException(nameof(connectorFocusService));
            ConnectionSettings = connectionSettings ?? throw new ArgumentNullException(nameof(connectionSettings));
            Credentials = credentials ?? throw new ArgumentNullException(nameof(credentials));
            ConnectorSettings = connectorSettings ?? throw new ArgumentNullException(nameof(connectorSettings));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Initialize and Connect report failure by returning false or by throwing; both cases lead
        /// StartConnection to run Cleanup.
        /// </summary>
        protected abstract Task<bool> Initialize();
        protected abstract Task<bool> Connect();
        protected abstract Task Monitor();
        protected abstract Task Cleanup();

        /// <summary>
        /// Logs the settings first, then runs each step only if the one before it returned true.
        /// </summary>
        public async Task StartConnection()
        {
            ShowParametersInfo();

            if (!await InitializeInternal())
            {
                await CleanupInternal();
                return;
            }

            // StopConnection has already run cleanup when the flag is set, so returning here
            // avoids connecting after a stop and cleaning up a second time.
            if (_cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            if (!await ConnectInternal())
            {
                await CleanupInternal();
                return;
            }

            Monitor();
        }

        /// <summary>
        /// The message is logged and the flag set before cleanup, so a WaitForProcessStart loop
        /// that wakes during cleanup already sees the cancellation.
        /// </summary>
        public Task StopConnection()
        {
            var message = $"[{nameof(ConnectorBase)}] {TextResources.CommonConnector.CleaningUpConnection()}";
            LogMessage(message, LogLevel.Information);
            _cancellationTokenSource.Cancel();
            return CleanupInternal();
        }

        /// <summary>
        /// Default does nothing; subclasses override it when logging off needs extra handling.
        /// </summary>
        public virtual Task OnLoggingOff()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Turns an exception into a false result so StartConnection follows the same cleanup path
        /// as an explicit failure.
        /// </summary>
        private async Task<bool> InitializeInternal()
        {
            var result = false;
            try
            {
                result = await Initialize();
            }
            catch (Exception ex)
            {
                LogMessage(TextResources.CommonConnector.ExceptionThrown(ex.Message), LogLevel.Error);
                // Uses the parameterless overload, so the failure event carries no
                // ExtraInformation; the exception text reaches only the log.
                await OnConnectionFailed();
                LogMessage(ex.StackTrace, LogLevel.Debug);
            }

            return result;
        }

        private async Task<bool> ConnectInternal()
        {
            var result = false;
            try
            {
                result = await Connect();
            }
            catch (Exception ex)
            {
                LogMessage(TextResources.CommonConnector.ExceptionThrown(ex.Message), LogLevel.Error);
                await OnConnectionFailed();
                LogMessage(ex.StackTrace, LogLevel.Debug);
            }

            return result;
        }

        /// <summary>
        /// Cleanup errors are logged and swallowed so that StopConnection and the failure paths in
        /// StartConnection complete even if teardown throws.
        /// </summary>
        private async Task CleanupInternal()
        {
            try
            {
                await Cleanup();
            }
            catch (Exception ex)
            {
                LogMessage(TextResources.CommonConnector.ExceptionThrown(ex.Message), LogLevel.Error);
                LogMessage(ex.StackTrace, LogLevel.Debug);
            }
        }

        /// <summary>
        /// Registers the window with the focus service under the window's own session id, which may
        /// differ from this connector's UserSessionId.
        /// </summary>
        protected void OnConnectionWindowCreated(ConnectionWindow window)
        {
            var message = TextResources.CommonConnector.NewConnectionWindowCreatedForUserSession(window.UserSessionId);
            LogMessage(message);
            message = TextResources.CommonConnector.AddUserSessionToListOfConnections(window.UserSessionId);
            LogMessage(message, LogLevel.Trace);
            _connectorFocusService.AddConnectorWindow(window);
        }

        protected async Task OnConnectionSucceeded(string message)
        {
            LogMessage(message);
            // ConfigureAwait(false) lets the rest of the method continue on any thread rather than
            // the caller's context.
            await _connectorEventHandler.HandleConnectionSucceeded(new ConnectionEventArgs(UserSessionId)).ConfigureAwait(false);
        }

        /// <summary>
        /// The same text is both logged at Error and passed to listeners as ExtraInformation.
        /// </summary>
        protected async Task OnConnectionFailed(string extraInformation)
        {
            LogMessage(extraInformation, LogLevel.Error);
            var args = new ConnectionEventArgs(UserSessionId)
            {
                ExtraInformation = extraInformation
            };
            await _connectorEventHandler.HandleConnectionFailed(args).ConfigureAwait(false);
        }

        private async Task OnConnectionFailed()
        {
            await _connectorEventHandler.HandleConnectionFailed(new ConnectionEventArgs(UserSessionId)).ConfigureAwait(false);
        }

        protected async Task OnConnectionEnded(string message)
        {
            LogMessage(message);
            await _connectorEventHandler.HandleConnectionEnded(new ConnectionEventArgs(UserSessionId)).ConfigureAwait(false);
        }

        protected async Task OnRemoteSessionTypeDetected(RemoteSessionTypes remoteSessionType)
        {
            var message = TextResources.CommonConnector.RemoteSessionTypeDetected(remoteSessionType);
            LogMessage(message);
            var args = new ConnectionEventArgs(UserSessionId)
            {
                RemoteSessionType = remoteSessionType
            };
            await _connectorEventHandler.HandleRemoteSessionTypeDetected(args).ConfigureAwait(false);
        }

        /// <summary>
        /// Throws ArgumentException on null or whitespace text, so every caller, including the
        /// exception handlers, needs a non-empty message.
        /// </summary>
        protected void LogMessage(string message, LogLevel logLevel = LogLevel.Information)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(message));
            }

            // Each line is prefixed with the concrete subclass name and session id, so output from
            // several connectors can be told apart.
            var text = $"[{GetType().Name} {UserSessionId}]: '{message}'.";
            _logger.Log(logLevel, text);
        }

        /// <summary>
        /// Polls the callback until it reports Ready or Failed, the wait budget runs out, or a stop
        /// is requested, and raises exactly one success or failure event on each exit path except
        /// the exception thrown for an unknown state.
        /// </summary>
        protected async Task<bool> WaitForProcessStart(Func<ProcessState> checkProcessState)
        {
            if (checkProcessState == null)
            {
                throw new ArgumentNullException(nameof(checkProcessState));
            }

            var timeoutInMillis = ConnectorSettings.WaitTimeout;
            var delayInMillis = ConnectorSettings.CheckInterval;
            // Integer division sets the number of polls: WaitTimeout 30000 and CheckInterval 500
            // give 60 polls; 1000 and 300 give 3 polls, about 900 ms of waiting. A CheckInterval
            // of zero throws DivideByZeroException.
            var count = timeoutInMillis / delayInMillis;

            for (var i = 0; i < count; i++)
            {
                // The delay comes before the first check, so the process is never polled
                // immediately after launch.
                await Task.Delay(delayInMillis);
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    await OnConnectionFailed(TextResources.CommonConnector.UserSessionCancelled());
                    return false;
                }

                var state = checkProcessState();

                switch (state.State)
                {
                    case ProcessStates.Failed:
                        var errorMessage = TextResources.CommonConnector.ProcessTerminated();
                        // A non-blank message from the callback replaces the generic terminated
                        // text.
                        if (!string.IsNullOrWhiteSpace(state.ErrorMessage))
                        {
                            errorMessage = state.ErrorMessage;
                        }
                        await OnConnectionFailed(errorMessage);
                        return false;
                    case ProcessStates.Ready:
                        // Elapsed time is the number of polls times the interval: Ready on i = 3
                        // with a 500 ms interval reports (4 × 500) / 1000 = 2 seconds.
                        var message = TextResources.CommonConnector.ResponseReceived(Math.Round((i + 1) * delayInMillis / 1000.0, 2));
                        LogMessage(message);
                        await OnConnectionSucceeded(TextResources.CommonConnector.ConnectionObtained());
                        return true;
                    // Unknown means still starting, so the loop waits for the next poll.
                    case ProcessStates.Unknown:
                        continue;
                    // Reached for a value outside the three named states, such as the enum default
                    // 0.
                    default:
                        throw new ArgumentOutOfRangeException("processState");
                }
            }

            // Reached only when every poll returned Unknown.
            await OnConnectionFailed(TextResources.CommonConnector.Timeout());
            return false;
        }

        /// <summary>
        /// Traces every connection parameter with its value and the identity fields; the password
        /// is never read, only a fixed mask is printed.
        /// </summary>
        private void ShowParametersInfo()
        {
            LogMessage($"{TextResources.CommonConnector.ConnectorSettings()}:", LogLevel.Trace);
            foreach (var parameter in ConnectionSettings.Parameters)
            {
                LogMessage($"\t{parameter.Key}: {parameter.Value}", LogLevel.Trace);
            }

            LogMessage($"{TextResources.CommonConnector.Credentials()}:", LogLevel.Trace);
            LogMessage($"\t{TextResources.CommonConnector.Username(Credentials.Username)}", LogLevel.Trace);
            LogMessage($"\t{TextResources.CommonConnector.Password("********")}", LogLevel.Trace);
            LogMessage($"\t{TextResources.CommonConnector.Domain(Credentials.Domain)}", LogLevel.Trace);
            LogMessage($"\t{TextResources.CommonConnector.Email(Credentials.Email)}", LogLevel.Trace);
        }
    }
}
