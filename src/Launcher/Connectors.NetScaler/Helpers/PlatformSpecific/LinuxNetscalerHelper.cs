/*
 * Tracks a Linux Receiver connection through the wfica process id and finds its window by session
 * id through a window helper. Connectivity is checked by running curl against the server URL. The
 * client path comes from settings, or from a fixed install location when the setting is blank.
 * Without a process id, waiting for close and stopping do nothing, the open check returns false
 * and the process lookup returns null.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.Helpers.Window;
using Connectors.NetScaler.Helpers.Extensions;
using Launcher.OS.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.NetScaler.Helpers.PlatformSpecific
{
    public class LinuxNetscalerHelper : IPlatformNetscalerHelper
    {
        private readonly ILogger<LinuxNetscalerHelper> _logger;
        private readonly ConnectorSettings _connectorSettings;
        private readonly IProcessHelper _processHelper;
        private readonly ILinuxWindowHelper _linuxWindowHelper;

        public LinuxNetscalerHelper(ILogger<LinuxNetscalerHelper> logger, ConnectorSettings connectorSettings, IProcessHelper processHelper, ILinuxWindowHelper linuxWindowHelper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _connectorSettings = connectorSettings ?? throw new ArgumentNullException(nameof(connectorSettings));
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
            _linuxWindowHelper = linuxWindowHelper ?? throw new ArgumentNullException(nameof(linuxWindowHelper));
        }
        
        public bool CheckServerConnectivity(string serverUrl)
        {
            var curlPath = _processHelper.GetCommandPath("curl");
            var process = _processHelper.ExecuteCommand(curlPath, serverUrl);

            // A null process from the helper counts as reachable, as does exit code zero, so only
            // a nonzero curl exit code fails the check.
            if (process is null || process.ExitCode == 0) return true;

            // Exit code 60, curl's code for a peer certificate that cannot be verified, gets the
            // SSL message, and any other code is logged with its number.
            _logger.LogWithConnectorName(process.ExitCode == 60 ? 
                    TextResources.NetScalerConnector.CurlSSLError() : 
                    TextResources.NetScalerConnector.CurlUncaughtError(process.ExitCode), 
                LogLevel.Error);
            return false;
        }

        public string GetIcaClientPath()
        {
            // A blank or whitespace setting falls back to the default install path.
            if (string.IsNullOrWhiteSpace(_connectorSettings.ReceiverPath))
            {
                return "/opt/Citrix/ICAClient/wfica";
            }

            return _connectorSettings.ReceiverPath;
        }

        public Task<bool> WaitForReceiverConnectionOpen(Guid userSessionId, int? processId)
        {
            if (!processId.HasValue)
            {
                return Task.FromResult(false);
            }
            // Here "open" only means the process still exists; no window is checked.
            return Task.FromResult(_processHelper.GetProcessById(processId.Value) != null);
        }

        public async Task WaitForReceiverConnectionClose(Guid userSessionId, int? processId)
        {
            // With no process id this completes at once.
            if(processId.HasValue)
            await _processHelper.WaitForExit(processId.Value);
        }

        public void StopReceiverConnection(Guid userSessionId, int? processId)
        {
            if (processId.HasValue)
                _processHelper.KillProcess(processId.Value);
        }

        public Process GetWficaProcess(Guid userSessionId, int? processId)
        {
            if (!processId.HasValue)
            {
                return null;
            }
            return _processHelper.GetProcessById(processId.Value);
        }

        public ProcessState GetProcessState(Process process, Guid userSessionId)
        {
            if (process == null) return new ProcessState(ProcessStates.Unknown);
            try
            {
                // The state is Ready only once a window tied to the session id is found, and
                // Unknown otherwise.
                return _linuxWindowHelper.SearchForWindow(userSessionId) ? new ProcessState(ProcessStates.Ready) : new ProcessState(ProcessStates.Unknown);
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException from the window search becomes a Failed state with
                // an explanatory text instead of propagating.
                return new ProcessState(ProcessStates.Failed, TextResources.NetScalerConnector.XdoToolNotAvailable());
            }
        }

        public ConnectionWindow GetConnectionWindow(Process process, Guid userSessionId)
        {
            // The process is ignored, and the window is looked up by session id alone.
            return _linuxWindowHelper.GetConnectionWindow(userSessionId);
        }
    }
}
