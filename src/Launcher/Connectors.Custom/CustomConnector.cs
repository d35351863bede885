/*
 * Runs a command line built from the connection's parameters and credentials as one connector
 * lifecycle. Initialize builds the start info, Connect starts the process and reports success with
 * its id, Monitor waits for the exit code, and Cleanup kills the process. The exit code travels
 * from the helper's exit callback to Monitor through one shared TaskCompletionSource, so Monitor
 * can only finish after Connect has started the process. Output lines that are not blank are
 * logged.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.Custom
{
    /// <summary>Runs the connection's own command line; its exit with the configured code ends the connection.</summary>
    public class CustomConnector : ConnectorBase
    {
        private readonly IProcessHelper _processHelper;
        /// <summary>
        /// Completed by the exit callback. RunContinuationsAsynchronously keeps Monitor and the
        /// disposal in Cleanup off that callback's thread. TrySetResult ignores any later exit
        /// report.
        /// </summary>
        private readonly TaskCompletionSource<int> _exited = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);

        private ProcessStartInfo _processStartInfo;
        private Process _process;

        public CustomConnector(Guid userSessionId, IConnectorEventHandler connectorEventHandler, IConnectorFocusService connectorFocusService,
            ConnectorSettings connectorSettings, IConnectionSettings connectionSettings, ICredentials credentials,
            ILogger<CustomConnector> logger, IProcessHelper processHelper)
            : base(userSessionId, connectorEventHandler, connectorFocusService, connectorSettings, connectionSettings, credentials, logger)
        {
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
        }

        protected override async Task<bool> Initialize()
        {
            try
            {
                // Any exception while building becomes a reported failure carrying its message,
                // and false is returned.
                _processStartInfo = _processHelper.BuildProcessStartInfo(ConnectionSettings.Parameters, Credentials);
                return true;
            }
            catch (Exception ex)
            {
                await OnConnectionFailed(TextResources.CustomConnector.CommandLineCannotBeBuilt(ex.Message));
                return false;
            }
        }

        protected override async Task<bool> Connect()
        {
            try
            {
                // If starting throws, _process stays null, so Cleanup has nothing to kill.
                _process = _processHelper.StartProcess(_processStartInfo, LogOutput, exitCode => _exited.TrySetResult(exitCode));
            }
            catch (Exception ex)
            {
                await OnConnectionFailed(TextResources.CustomConnector.ProcessCannotBeStarted(_processStartInfo.FileName, ex.Message));
                return false;
            }

            await OnConnectionSucceeded(TextResources.CustomConnector.ProcessStarted(_process.Id));
            return true;
        }

        protected override async Task Monitor()
        {
            var exitCode = await _exited.Task;
            LogMessage(TextResources.CustomConnector.ProcessExited(exitCode));
            // Only the configured exit code means the connection ended. Any other code is logged,
            // and Monitor returns without reporting an end.
            if (exitCode != ConnectorSettings.ConnectionEndedExitCode)
            {
                return;
            }

            // The connection's own delay is used when it is set; when it is null, the
            // connector-wide delay is used.
            await Task.Delay(ConnectionSettings.SendConnectionEndedAfter ?? ConnectorSettings.SendConnectionEndedAfter);
            await OnConnectionEnded(TextResources.CustomConnector.ConnectionEnded(exitCode));
        }

        protected override Task Cleanup()
        {
            if (_process != null)
            {
                // The field is cleared before the kill, so a second Cleanup does nothing.
                var process = _process;
                _process = null;
                _processHelper.KillProcess(process.Id);
                // Disposed once it has exited, so that its exit is still reported.
                _exited.Task.ContinueWith(_ => process.Dispose());
            }

            return Task.CompletedTask;
        }

        private void LogOutput(string output)
        {
            if (!string.IsNullOrWhiteSpace(output))
            {
                LogMessage(output);
            }
        }
    }
}
