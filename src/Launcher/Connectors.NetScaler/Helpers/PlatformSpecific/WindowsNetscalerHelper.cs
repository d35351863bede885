/*
 * Follows a Windows Receiver connection through a window helper keyed by session id; every method
 * ignores the process id. The client path comes from settings, or else from the registry's open
 * command for .ica files. The connectivity check always passes. The wfica32 process is found by
 * name together with the session id, and a connection window is returned only when its main window
 * title contains the session id.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.NetScaler.Helpers.Extensions;
using Connectors.Win32Helpers;
using Launcher.OS.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace Connectors.NetScaler.Helpers.PlatformSpecific
{
    using NetScalerTexts = TextResources.NetScalerConnector;
    public class WindowsNetscalerHelper : IPlatformNetscalerHelper
    {
        private readonly IReceiverWindowHelper _receiverWindowHelper;
        private readonly ConnectorSettings _connectorSettings;
        private readonly ILogger<WindowsNetscalerHelper> _logger;
        private readonly IProcessHelper _processHelper;

        public WindowsNetscalerHelper(IReceiverWindowHelper receiverWindowHelper, ConnectorSettings connectorSettings, ILogger<WindowsNetscalerHelper> logger, IProcessHelper processHelper)
        {
            _receiverWindowHelper = receiverWindowHelper ?? throw new ArgumentNullException(nameof(receiverWindowHelper));
            _connectorSettings = connectorSettings ?? throw new ArgumentNullException(nameof(connectorSettings));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
        }
        
        public bool CheckServerConnectivity(string serverUrl)
        {
            // Always reports the server as reachable, because this platform makes no probe.
            return true;
        }

        public string GetIcaClientPath()
        {
            if (!string.IsNullOrWhiteSpace(_connectorSettings.ReceiverPath))
            {
                return _connectorSettings.ReceiverPath;
            }

            // The default value of the .ica key names a file class, and that class's
            // shell\open\command default value holds the handler command line.
            using var icaKey = Registry.ClassesRoot.OpenSubKey(".ica");
            var icaClassId = icaKey?.GetValue(null).ToString();
            using var icaOpenCommandKey = Registry.ClassesRoot.OpenSubKey(icaClassId + @"\shell\open\command");
            // Splitting on quote marks and taking index 1 yields the text between the first pair
            // of quotes, so for "C:\x\client.exe" "%1" the result is C:\x\client.exe. The command
            // must therefore begin with a quoted path.
            var icaHandler = icaOpenCommandKey?.GetValue(null).ToString().Split('"')[1];
            
            // A missing class or handler ends in ArgumentNullException instead of a null path
            // being returned.
            if (icaClassId == null || icaHandler == null)
            {
                throw new ArgumentNullException(nameof(icaHandler));
            }

            return icaHandler;
        }

        public async Task<bool> WaitForReceiverConnectionOpen(Guid userSessionId, int? processId)
        {
            // The configured timeout and check interval bound the wait, and the helper's result is
            // returned unchanged.
            return await _receiverWindowHelper.WaitForWindowOpen(userSessionId, _connectorSettings.WaitTimeout, _connectorSettings.CheckInterval);
        }

        public async Task WaitForReceiverConnectionClose(Guid userSessionId, int? processId)
        {
            _logger.LogWithConnectorName(NetScalerTexts.WaitingForWindowToClose(userSessionId), LogLevel.Information);
            // The messages before and after this await show in the log when the wait began and
            // when the window was reported closed.
            await _receiverWindowHelper.WaitForWindowClose(userSessionId);
            _logger.LogWithConnectorName(NetScalerTexts.ConnectionWindowClosed(userSessionId), LogLevel.Information);
        }

        public void StopReceiverConnection(Guid userSessionId, int? processId)
        {
            // Only an open window is closed; otherwise the method just logs that it was already
            // closed.
            if (_receiverWindowHelper.IsWindowOpen(userSessionId))
            {

                // A false result from the close attempt is logged as a warning, not thrown.
                if (_receiverWindowHelper.CloseWindow(userSessionId))
                {
                    _logger.LogWithConnectorName(NetScalerTexts.WindowClosed(userSessionId));
                }
                else
                {
                    _logger.LogWithConnectorName(NetScalerTexts.NoCloseConfirmationForWindow(userSessionId), LogLevel.Warning);
                }
                return;
            }

            _logger.LogWithConnectorName(NetScalerTexts.WindowAlreadyClosed());
        }

        public Process GetWficaProcess(Guid userSessionId, int? processId)
        {
            // The lookup uses the process name together with the session id; the process id is not
            // used.
            return _processHelper.FindProcessByName("wfica32", userSessionId.ToString());
        }

        public ProcessState GetProcessState(Process process, Guid userSessionId)
        {
            if (process == null) return new ProcessState(ProcessStates.Unknown);

            // Any existing process counts as Ready, with no window search, unlike the Linux check.
            return new ProcessState(ProcessStates.Ready);
        }

        public ConnectionWindow GetConnectionWindow(Process process, Guid userSessionId)
        {
            // Guid.ToString gives the lowercase hyphenated form, and Contains compares
            // case-sensitively, so the title must hold the id in exactly that form.
            if (!process.MainWindowTitle.Contains(userSessionId.ToString()))
            {
                return null;
            }

            // The window size is read from the main window handle and reported together with that
            // handle as an application window.
            var size = Win32WindowHelper.GetWindowRectangle(process.MainWindowHandle);
            return new ConnectionWindow
                {IsOpened = true, UserSessionId = userSessionId, Win32Handle = process.MainWindowHandle, WindowType = WindowTypes.ApplicationWindow, WindowHeight = size.Height, WindowWidth = size.Width};
        }
    }
}
