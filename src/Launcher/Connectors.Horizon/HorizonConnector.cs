/*
 * Starts the VMware Horizon client non-interactively for one server, account and desktop, and
 * treats the client's exit as the end of the connection. On Windows the client comes from a fixed
 * install path; on other platforms the helper looks up vmware-view. Connect starts the process and
 * hands GetProcessState to the base WaitForProcessStart. A client that is still running counts as
 * ready; one that has already exited counts as failed, with its collected output. Output from the
 * callback and the rest of standard error go into one buffer, and the exit code reaches Monitor
 * through a shared TaskCompletionSource.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.Horizon
{
    /// <summary>Opens the connection's desktop with the VMware Horizon client.</summary>
    public class HorizonConnector : ConnectorBase
    {
        private const string WindowsClientPath = @"C:\Program Files (x86)\VMware\VMware Horizon View Client\vmware-view.exe";

        private readonly IProcessHelper _processHelper;
        /// <summary>
        /// Guarded by a lock, because both the output callback and GetProcessState append to it and
        /// read it.
        /// </summary>
        private readonly StringBuilder _output = new StringBuilder();
        private readonly TaskCompletionSource<int> _exited = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);

        private Process _process;

        public HorizonConnector(Guid userSessionId, IConnectorEventHandler connectorEventHandler, IConnectorFocusService connectorFocusService,
            ConnectorSettings connectorSettings, IConnectionSettings connectionSettings, ICredentials credentials,
            ILogger<HorizonConnector> logger, IProcessHelper processHelper)
            : base(userSessionId, connectorEventHandler, connectorFocusService, connectorSettings, connectionSettings, credentials, logger)
        {
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
        }

        protected override Task<bool> Initialize() => Task.FromResult(true);

        protected override async Task<bool> Connect()
        {
            // The Windows path is taken as is. Only the lookup on other platforms can yield the
            // blank path that fails the connection.
            var clientPath = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? WindowsClientPath : _processHelper.GetCommandPath("vmware-view");
            if (string.IsNullOrWhiteSpace(clientPath))
            {
                await OnConnectionFailed(TextResources.HorizonConnector.ClientNotFound());
                return false;
            }

            // A missing resource parameter leaves desktop null, which interpolates to an empty
            // --desktopName= argument.
            ConnectionSettings.Parameters.TryGetValue("resource", out var desktop);
            // ArgumentList passes each flag as a single argument, so spaces in the password or the
            // desktop name need no quoting. Standard error is redirected so that GetProcessState
            // can read it after an exit.
            var startInfo = new ProcessStartInfo(clientPath)
            {
                RedirectStandardError = true,
                ArgumentList =
                {
                    "--nonInteractive", "--once",
                    $"--serverURL={ConnectionSettings.Target}",
                    $"--userName={Credentials.Username}",
                    $"--password={Credentials.Password}",
                    $"--domainName={Credentials.Domain}",
                    $"--desktopName={desktop}"
                }
            };

            _process = _processHelper.StartProcess(startInfo, AddOutput, exitCode => _exited.TrySetResult(exitCode));
            return await WaitForProcessStart(GetProcessState);
        }

        protected override async Task Monitor()
        {
            // Every exit is reported as the connection ending, whatever its code.
            var exitCode = await _exited.Task;
            await OnConnectionEnded(TextResources.HorizonConnector.ClientExited(exitCode));
        }

        protected override Task Cleanup()
        {
            if (_process != null)
            {
                var process = _process;
                _process = null;
                _processHelper.KillProcess(process.Id);
                // Disposed once it has exited, so that its exit is still reported.
                _exited.Task.ContinueWith(_ => process.Dispose());
            }

            return Task.CompletedTask;
        }

        private ProcessState GetProcessState()
        {
            if (!_exited.Task.IsCompleted)
            {
                return new ProcessState(ProcessStates.Ready);
            }

            // After an exit, the rest of standard error is read and added. The failure text
            // therefore holds both the callback output and stderr, trimmed as a whole.
            AddOutput(_process.StandardError.ReadToEnd());
            lock (_output)
            {
                return new ProcessState(ProcessStates.Failed, _output.ToString().Trim());
            }
        }

        private void AddOutput(string output)
        {
            if (string.IsNullOrWhiteSpace(output))
            {
                return;
            }

            LogMessage(output);
            lock (_output)
            {
                // Each piece is trimmed and given a line break; the Trim in GetProcessState drops
                // the final one.
                _output.AppendLine(output.Trim());
            }
        }
    }
}
