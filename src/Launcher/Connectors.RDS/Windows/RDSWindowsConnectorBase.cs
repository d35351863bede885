/*
 * Windows base for the RDS connectors; it runs connect, monitor and cleanup around an mstsc
 * process. Connect calls the subclass's StartProcess, which uses StartProcessInternal to apply
 * optional certificate-warning suppression and gateway credentials before it launches mstsc on
 * RdpFileName. Connect then waits until the process state shows readiness, stores the process id
 * in _processId and reports the window. Monitor waits on that id until the process exits, and
 * Cleanup passes it to FinishProcess. Whatever the outcome, the registry suppression is removed
 * when Connect ends.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.Win32Helpers;
using Launcher.OS.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace Connectors.RDS.Windows
{
    public abstract class RDSWindowsConnectorBase : RDSConnectorBase
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of every subclass. Both subclasses hold
        /// it while StartProcessInternal runs.
        /// </summary>
        protected static readonly object Sync = new object();

        private readonly ICryptProtect _cryptProtect;
        /// <summary>
        /// Set only after a confirmed start. It stays null otherwise, and Monitor and Cleanup both
        /// depend on it.
        /// </summary>
        private int? _processId;

        protected RDSWindowsConnectorBase(System.Guid userSessionId,
            IConnectorEventHandler connectorEventHandler, IConnectorFocusService connectorFocusService,
            ConnectorSettings connectorSettings, IConnectionSettings connectionSettings, ICredentials credentials,
            ILogger<RDSConnectorBase> logger, IProcessHelper processHelper,
            IResourceReader resourceReader, IFileHelper fileHelper,
            ICryptProtect cryptProtect)
            : base(userSessionId, connectorEventHandler, connectorFocusService,
                connectorSettings, connectionSettings, credentials, logger, processHelper, resourceReader,
                fileHelper)
        {
            _cryptProtect = cryptProtect ?? throw new ArgumentNullException(nameof(cryptProtect));
        }

        protected override async Task<bool> Connect()
        {
            int processId;

            var serverName = GetHost();
            var gateway = GetConnectionParameter("gateway");

            try
            {
                // The returned id may belong to a later mstsc process rather than the launched
                // one.
                processId = StartProcess(serverName, gateway);

                var connectionResult =
                    await WaitForProcessStart(() => CheckProcessState(processId));

                if (connectionResult)
                {
                    var process = GetProcess(processId);
                    // The id is taken from the resolved process, which may differ from processId
                    // when GetProcess falls back to another lookup.
                    _processId = process.Id;
                    var connectionWindow = GetConnectionWindow(process, UserSessionId);

                    EmitConnectionWindow(connectionWindow);
                }
                else
                {
                    // When the start is not confirmed, the launched process is killed and
                    // _processId stays null.
                    ProcessHelper.KillProcess(processId);
                }

                return connectionResult;
            }
            finally
            {
                // Runs on success, failure and exception alike, so the registry value written at
                // launch does not outlive this attempt.
                if (GetSuppressCertWarn())
                {
                    LogMessage(TextResources.RdsConnector.RemoveCertErrorsSuppression(serverName), LogLevel.Warning);
                    RemoveCertificateErrorSuppression(serverName, gateway);
                }
            }
        }
        
        /// <summary>
        /// The registry value and the stored gateway credentials are both set up before mstsc is
        /// started.
        /// </summary>
        protected int StartProcessInternal(string serverUrl, string gateway)
        {
            if (GetSuppressCertWarn())
            {
                LogMessage(TextResources.RdsConnector.SuppressCertificateErrors(serverUrl), LogLevel.Warning);
                SuppressCertificateErrors(serverUrl, gateway);
            }
            if (!string.IsNullOrWhiteSpace(gateway))
            {
                EnterGatewayCredentials(gateway, Credentials);
            }

            var startInfo = new ProcessStartInfo
            {
                FileName = "mstsc.exe",
                Arguments = RdpFileName, 
                WindowStyle = ProcessWindowStyle.Normal,
                UseShellExecute = true
            };

            return ProcessHelper.StartProcess(startInfo);
        }

        protected override string GetPassword(string password)
        {
            // Builds the text for {passwordLine}. The password goes through ICryptProtect before
            // it is written into the file.
            return $"password 51:b:{_cryptProtect.EncryptPassword(password)}";
        }

        protected override async Task Monitor()
        {
            // With no recorded id, the connection is ended at once with a process-id-unknown
            // reason.
            if (_processId != null)
            {
                var processId = _processId.Value;
                LogMessage(TextResources.RdsConnector.StartListeningProcess(processId), LogLevel.Information);

                // Waits until the process exits; only then is the connection reported as ended.
                await ProcessHelper.WaitForExit(processId);

                LogMessage(TextResources.RdsConnector.StopListeningProcess(processId), LogLevel.Information);

                await OnConnectionEnded(TextResources.RdsConnector.ProcessExited());
            }
            else
            {
                await OnConnectionEnded(TextResources.RdsConnector.ProcessIdNotKnown());
            }
        }

        protected override async Task Cleanup()
        {
            // Passes null when no process was recorded; each subclass decides what to do in that
            // case.
            await FinishProcess(_processId);
        }

        protected abstract int StartProcess(string serverUrl, string gateway);

        protected abstract Task FinishProcess(int? processId);

        protected abstract Process GetProcess(int processId);

        private ProcessState CheckProcessState(int processId)
        {
            var process = GetProcess(processId);
            var host = GetHost();

            return GetProcessState(process, host);
        }

        /// <summary>
        /// The first check that applies wins. No process means Unknown; an exited process means
        /// Failed; a main window title containing the host, such as "srv01 - ..." for host "srv01",
        /// means Ready. Visible message box text means Failed with that text. A "Windows Security"
        /// window whose parent is the main window means Failed with wrong credentials. Anything
        /// else is Unknown.
        /// </summary>
        private static ProcessState GetProcessState(Process process, string host)
        {
            if (process == null)
            {
                return new ProcessState(ProcessStates.Unknown);
            }

            if (process.HasExited)
            {
                return new ProcessState(ProcessStates.Failed);
            }

            //The RDP Window has been successfully opened.
            if (process.MainWindowTitle.Contains(host))
            {
                return new ProcessState(ProcessStates.Ready);
            }

            //Check if there is an error message displayed in a MessageBox.
            var errorMessage = Win32WindowHelper.ReadMessageBoxContent(process);
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                return new ProcessState(ProcessStates.Failed, errorMessage);
            }

            //Check if it is showing a "Windows Security" prompt for wrong credentials.
            var windows = Win32WindowHelper.FindWindows("Windows Security");
            // A zero main window handle is ruled out first, so a prompt whose parent lookup also
            // returns zero cannot match.
            var isWrongCredentials = process.MainWindowHandle != IntPtr.Zero &&
                                     windows.Any(w => process.MainWindowHandle == Win32.GetParent(w));
            if (isWrongCredentials)
            {
                return new ProcessState(ProcessStates.Failed, TextResources.RdsConnector.WrongCredentials());
            }

            //The RDP process is being launched.
            return new ProcessState(ProcessStates.Unknown);
        }

        private static ConnectionWindow GetConnectionWindow(Process process, System.Guid userSessionId)
        {
            var rect = Win32WindowHelper.GetWindowRectangle(process.MainWindowHandle);

            return new ConnectionWindow
            {
                IsOpened = true,
                UserSessionId = userSessionId,
                Win32Handle = process.MainWindowHandle,
                WindowType = WindowTypes.WindowsNative,
                WindowHeight = rect.Height,
                WindowWidth = rect.Width
            };
        }

        private static void SuppressCertificateErrors(string serverName, string gateway)
        {
            // CreateSubKey opens the key or creates it when missing, so the value can be written
            // on a first run.
            var regkey = Registry.CurrentUser
                .CreateSubKey(@"Software\Microsoft\Terminal Server Client", true)
                .CreateSubKey("LocalDevices", RegistryKeyPermissionCheck.ReadWriteSubTree);
            // The value name is the server alone, or "server;gateway" when a gateway is set, such
            // as "srv01;gw01". RemoveCertificateErrorSuppression builds the same name to delete
            // it.
            var value = string.IsNullOrWhiteSpace(gateway) ? serverName : $"{serverName};{gateway}";

            //Sets certificate name mismatches as trusted
            regkey?.SetValue(value, 0x6d);
        }

        private static void RemoveCertificateErrorSuppression(string serverName, string gateway)
        {
            var regPathLocalDevices = @"Software\Microsoft\Terminal Server Client\LocalDevices";

            // A missing key gives null, so the call does nothing. Passing false to DeleteValue
            // also ignores a missing value.
            var regkey = Registry.CurrentUser.OpenSubKey(regPathLocalDevices, true);
            var value = string.IsNullOrWhiteSpace(gateway) ? serverName : $"{serverName};{gateway}";

            regkey?.DeleteValue(value, false);
        }

        /// <summary>
        /// Register an entry in the Windows Storer with the gateway name, user name and password in order to not promp the user
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="credentials"></param>
        private static void EnterGatewayCredentials(string gateway, ICredentials credentials)
        {
            var user = !string.IsNullOrEmpty(credentials.Domain)
                ? $"{credentials.Domain}\\{credentials.Username}"
                : credentials.Username;

            var startInfo = new ProcessStartInfo
            {
                FileName = "Cmdkey.exe",
                Arguments = $"/add:{QuoteArgument(gateway)} /user:{QuoteArgument(user)} /pass:{QuoteArgument(credentials.Password)}",
            };

            // Each argument goes through QuoteArgument, so spaces, quotes and backslashes stay
            // inside a single argument under Windows command-line rules.
            var process = new Process { StartInfo = startInfo };

            process.Start();
            // Blocks until cmdkey finishes, so the entry exists before mstsc is launched.
            process.WaitForExit();
        }

        /// <summary>
        /// Backslashes are doubled only where they come before a quote or the closing quote, and
        /// each embedded quote gets one extra backslash. For example, a\"b becomes "a\\\"b",
        /// C:\dir\ becomes "C:\dir\\", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var builder = new StringBuilder("\"");
            var backslashes = 0;

            foreach (var c in value ?? string.Empty)
            {
                // Backslashes are counted, not written, because the number to output depends on
                // the next character.
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (c == '"')
                {
                    builder.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    builder.Append('\\', backslashes);
                }

                builder.Append(c);
                backslashes = 0;
            }

            // Trailing backslashes are doubled so the closing quote is not read as escaped.
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }
    }
}
