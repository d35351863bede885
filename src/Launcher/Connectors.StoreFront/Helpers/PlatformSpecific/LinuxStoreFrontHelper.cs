/*
 * Linux implementation of the platform helper, where a receiver session is tracked through the
 * process id the caller passes in. Connectivity is probed by running curl against the server and
 * reading its exit code. Opening, closing and stopping a connection amount to checking that the
 * PID exists, waiting for it to exit and killing it. Window state and the connection window come
 * from the Linux window helper, keyed by user session id. Registry-style permissions do not apply
 * here, and no separate receiver process exists.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.Helpers.Window;
using Connectors.StoreFront.Helpers.Extensions;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.StoreFront.Helpers.PlatformSpecific
{
    public class LinuxStoreFrontHelper : IPlatformStoreFrontHelper
    {
        private readonly ILogger<LinuxStoreFrontHelper> _logger;
        private readonly ConnectorSettings _connectorSettings;
        private readonly IProcessHelper _processHelper;
        private readonly ILinuxWindowHelper _linuxWindowHelper;

        public LinuxStoreFrontHelper(
            ILogger<LinuxStoreFrontHelper> logger,
            ConnectorSettings connectorSettings,
            IProcessHelper processHelper,
            ILinuxWindowHelper linuxWindowHelper)
        {
            // Every dependency is checked for null once at construction, so the methods below use
            // the fields without further checks.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _connectorSettings = connectorSettings ?? throw new ArgumentNullException(nameof(connectorSettings));
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
            _linuxWindowHelper = linuxWindowHelper ?? throw new ArgumentNullException(nameof(linuxWindowHelper));
        }

        /// <summary>
        /// Runs curl with the server URL as its argument and judges reachability only by curl's
        /// exit code.
        /// </summary>
        public bool CheckServerConnectivity(string serverUrl)
        {
            var path = _processHelper.GetCommandPath("curl");

            var process = _processHelper.ExecuteCommand(path, serverUrl);

            // A null process counts as reachable, because only a non-zero exit code returns false.
            // Exit code 60, curl's certificate-verification failure, gets its own SSL message, and
            // any other code is logged with its number.
            if (process != null && process.ExitCode != 0)
            {
                _logger.LogWithConnectorName(
                    process.ExitCode == 60
                        ? TextResources.StoreFrontConnector.CurlSSLError()
                        : TextResources.StoreFrontConnector.CurlUncaughtError(process.ExitCode),
                    LogLevel.Error);

                return false;
            }

            return true;
        }

        public Task SetConnectionPermissions(string fileSecurity, string micWebSecurity, string usbotherSecurity,
            string pdaSecurity)
        {
            // This is a no-op on Linux, and it returns a completed task so that awaiting callers
            // continue at once.
            return Task.CompletedTask;
        }

        public string GetIcaClientPath()
        {
            // Settings take precedence, and an empty or whitespace ReceiverPath falls back to the
            // fixed default install path.
            return string.IsNullOrWhiteSpace(_connectorSettings.ReceiverPath)
                ? "/opt/Citrix/ICAClient/wfica"
                : _connectorSettings.ReceiverPath;
        }

        public Task<bool> WaitForReceiverConnectionOpen(Guid userSessionId, int? processId)
        {
            // This does not wait. It reports straight away whether a process with the given PID
            // currently exists, and without a PID it returns false.
            if(!processId.HasValue)
            {
                return Task.FromResult(false);
            }

            return Task.FromResult(_processHelper.GetProcessById(processId.Value) != null);
        }

        public async Task WaitForReceiverConnectionClose(Guid userSessionId, int? processId)
        {
            // Without a PID the returned task completes immediately, and nothing is awaited.
            if (processId.HasValue)
            {
                await _processHelper.WaitForExit(processId.Value);
            }
        }

        public void StopReceiverConnection(Guid userSessionId, int? processId)
        {
            // Without a PID this does nothing at all.
            if (processId.HasValue)
            {
                _processHelper.KillProcess(processId.Value);
            }
        }

        public Process GetWficaProcess(Guid userSessionId, int? processId)
        {
            // The session id is ignored; only the PID selects the process.
            if (processId == null)
            {
                return null;
            }

            return _processHelper.GetProcessById(processId.Value);
        }

        public ProcessState GetProcessState(Process process, Guid userSessionId)
        {
            if (process == null)
            {
                // Return process not running
                return new ProcessState(ProcessStates.Unknown);
            }

            // For a live process, the state depends on whether a window for the session is found,
            // not on the process itself. Ready is returned only on a match, and everything else
            // yields Unknown.
            try
            {
                // If window is open, return running
                if (_linuxWindowHelper.SearchForWindow(userSessionId))
                {
                    return new ProcessState(ProcessStates.Ready);
                }

                // Else we consider for singleton case that we the Storefront has not been launched
                return new ProcessState(ProcessStates.Unknown);
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException from the window search still yields Unknown, but
                // with an explanatory resource message so the caller can report why detection
                // failed.
                return new ProcessState(ProcessStates.Unknown, TextResources.StoreFrontConnector.XdoToolNotAvailable());
            }
        }

        /// <summary>
        /// Always returns null here, so callers must handle a missing receiver process.
        /// </summary>
        public Process GetReceiverProcess()
        {
            // No process for receiver on Linux
            return null;
        }

        public Launcher.OS.Interfaces.ConnectionWindow GetConnectionWindow(Process process, Guid userSessionId)
        {
            // The process argument is ignored; the window is looked up by user session id alone.
            return _linuxWindowHelper.GetConnectionWindow(userSessionId);
        }
    }
}
