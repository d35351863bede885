/*
 * Windows implementation of the platform helper, where a receiver session is identified by the
 * user session id rather than by a PID. The processId arguments are ignored throughout.
 * Permissions are applied by filling an embedded .reg template, writing it to a temporary file,
 * importing it with reg.exe and deleting the file. The client path comes from settings or from the
 * registry's .ica file association. Opening, waiting for and closing the connection are delegated
 * to the receiver window helper. The wfica process and its connection window are found by matching
 * the session id against process data and the main window title.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.StoreFront.Helpers.Extensions;
using Connectors.Win32Helpers;
using Launcher.OS.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using ConnectionWindow = Launcher.OS.Interfaces.ConnectionWindow;
using WindowTypes = Launcher.OS.Interfaces.WindowTypes;

namespace Connectors.StoreFront.Helpers.PlatformSpecific
{
    public class WindowsStoreFrontHelper : IPlatformStoreFrontHelper
    {
        private readonly IReceiverWindowHelper _receiverWindowHelper;
        private readonly ConnectorSettings _connectorSettings;
        private readonly ILogger<WindowsStoreFrontHelper> _logger;
        private readonly IProcessHelper _processHelper;
        private readonly IResourceReader _resourceReader;
        private readonly IFileHelper _fileHelper;

        public WindowsStoreFrontHelper(
            IReceiverWindowHelper receiverWindowHelper,
            ConnectorSettings connectorSettings,
            ILogger<WindowsStoreFrontHelper> logger,
            IProcessHelper processHelper,
            IResourceReader resourceReader,
            IFileHelper fileHelper)
        {
            // Every dependency is checked for null at construction, so later calls can rely on the
            // fields being set.
            _receiverWindowHelper = receiverWindowHelper ?? throw new ArgumentNullException(nameof(receiverWindowHelper));
            _connectorSettings = connectorSettings ?? throw new ArgumentNullException(nameof(connectorSettings));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
            _resourceReader = resourceReader ?? throw new ArgumentNullException(nameof(resourceReader));
            _fileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));
        }

        public bool CheckServerConnectivity(string serverUrl)
        {
            // No probe is made on Windows, so connectivity always reports success.
            return true;
        }

        public async Task SetConnectionPermissions(string fileSecurity, string micWebSecurity, string usbotherSecurity, string pdaSecurity)
        {
            // Each placeholder is replaced by plain string substitution. A token missing from the
            // template is simply not applied, and a null value removes the placeholder text.
            var permissions = (await GetICAPermissionsTemplate())
                        .Replace("{FILESECURITYPERMISSON}", fileSecurity)
                        .Replace("{MICROPHONEWEBCAMSECURITYPERMISSION}", micWebSecurity)
                        .Replace("{USBOTHERSECURITYPERMISSION}", usbotherSecurity)
                        .Replace("{PDASECURITYPERMISSION}", pdaSecurity);

            // A fresh GUID file name keeps concurrent calls from overwriting each other's
            // temporary file.
            var icaTemplateName = _fileHelper.GetTempFile("StoreFront", $"{Guid.NewGuid()}.reg");
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.WritingToFile(icaTemplateName), LogLevel.Information);
            File.WriteAllText(icaTemplateName, permissions);

            using var import = System.Diagnostics.Process.Start(Environment.ExpandEnvironmentVariables("%windir%\\system32\\reg.exe"),
                $"import \"{icaTemplateName}\"");

            // The file must still exist while reg.exe imports it, so the deletion waits for the
            // process to exit.
            await import.WaitForExitAsync();

            File.Delete(icaTemplateName);
        }

        public string GetIcaClientPath()
        {
            // A configured ReceiverPath overrides the registry lookup entirely.
            if (!string.IsNullOrWhiteSpace(_connectorSettings.ReceiverPath))
            {
                return _connectorSettings.ReceiverPath;
            }

            using var icaKey = Registry.ClassesRoot.OpenSubKey(".ica");
            using var citrixIcaClientKey = Registry.ClassesRoot.OpenSubKey(@"CitrixICAClient");
            // The default value of HKCR\.ica names the handler, and the CitrixICAClient key's
            // default value is used when .ica has none.
            var icaHandler = icaKey?.GetValue(null)?.ToString() ??
                citrixIcaClientKey?.GetValue(null)?.ToString();

            using var icaOpenCommandKey = Registry.ClassesRoot.OpenSubKey($@"{icaHandler}\shell\open\command");
            var icaRegistryOpen = icaOpenCommandKey?.GetValue(null)?.ToString();
            // The executable is taken as the text between the first pair of quotes. For example,
            // "C:\App\wfica32.exe" "%1" splits into ["", "C:\App\wfica32.exe", " ", "%1", ""],
            // giving index 1. A value with no quote has no element 1, so the indexer throws
            // IndexOutOfRangeException before the null check below runs.
            string icaPath = icaRegistryOpen?.Split('"')[1];
            
            // A missing handler or a missing open command is reported as an ArgumentNullException
            // naming icaHandler.
            if (icaHandler == null || icaRegistryOpen == null)
            {
                throw new ArgumentNullException(nameof(icaHandler));
            }

            return icaPath;
        }

        public async Task<bool> WaitForReceiverConnectionOpen(Guid userSessionId, int? processId)
        {
            // Waits on the session's window using the wait timeout and check interval from
            // settings, and returns the helper's result.
            return await _receiverWindowHelper.WaitForWindowOpen(userSessionId,
                _connectorSettings.WaitTimeout, _connectorSettings.CheckInterval);
        }

        public async Task WaitForReceiverConnectionClose(Guid userSessionId, int? processId)
        {
            _logger.LogWithConnectorName(
                TextResources.StoreFrontConnector.WaitingForWindowToClose(userSessionId),
                LogLevel.Information);

            // Awaited between the two log lines, so the second message appears only after the
            // window has closed.
            await _receiverWindowHelper.WaitForWindowClose(userSessionId);
            _logger.LogWithConnectorName(
                TextResources.StoreFrontConnector.ConnectionWindowClosed(userSessionId),
                LogLevel.Information);
        }

        public void StopReceiverConnection(Guid userSessionId, int? processId)
        {
            // A close is attempted only when the window is open. A failed confirmation is logged
            // as a warning, and no exception is raised.
            if (_receiverWindowHelper.IsWindowOpen(userSessionId))
            {
                if (_receiverWindowHelper.CloseWindow(userSessionId))
                {
                    _logger.LogWithConnectorName(
                        TextResources.StoreFrontConnector.WindowClosed(userSessionId),
                        LogLevel.Information);
                }
                else
                {
                    _logger.LogWithConnectorName(
                        TextResources.StoreFrontConnector.NoCloseConfirmationForWindow(userSessionId),
                        LogLevel.Warning);
                }
            }
            else
            {
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.WindowAlreadyClosed(),
                    LogLevel.Information);
            }
        }

        public System.Diagnostics.Process GetWficaProcess(Guid userSessionId, int? processId)
        {
            // Finds the process by its enum name, passing the session id string as the second
            // argument.
            return _processHelper.FindProcessByName(ProcessesEnum.Wfica32.ToString(), userSessionId.ToString());
        }

        public ProcessState GetProcessState(System.Diagnostics.Process process, Guid userSessionId)
        {
            // The user session id is not found in window title so we consider Storefront has not been launched
            if (process == null)
            {
                // Any non-null process is considered Ready, with no further check of the window.
                return new ProcessState(ProcessStates.Unknown);
            }

            return new ProcessState(ProcessStates.Ready);
        }

        public System.Diagnostics.Process GetReceiverProcess()
        {
            // Searches by name alone, passing null where a session id is passed for wfica.
            return _processHelper.FindProcessByName(ProcessesEnum.Receiver.ToString(), null);
        }

        public ConnectionWindow GetConnectionWindow(System.Diagnostics.Process process, Guid userSessionId)
        {
            // Verify that the window title contains the user session
            if (!process.MainWindowTitle.Contains(userSessionId.ToString()))
            {
                return null;
            }

            // Window
            var connectionWindowDimensions = Win32WindowHelper.GetWindowRectangle(process.MainWindowHandle);
            // Width and height come from the window rectangle of the process's main window handle.
            return new ConnectionWindow
            {
                IsOpened = true,
                UserSessionId = userSessionId,
                Win32Handle = process.MainWindowHandle,
                WindowType = WindowTypes.Process,
                WindowHeight = connectionWindowDimensions.Height,
                WindowWidth = connectionWindowDimensions.Width
            };
        }

        private async Task<string> GetICAPermissionsTemplate()
        {
            const string storeFrontRegistry = "Connectors.StoreFront.ICASettings.reg";
            try
            {
                // Reads the .reg template embedded in the connector assembly under a fixed
                // resource name.
                return await _resourceReader.ReadResource<StoreFrontConnector>(storeFrontRegistry);
            }
            catch (Exception)
            {
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.CantGetRequiredResource($"{storeFrontRegistry}"), LogLevel.Critical);
                // Logs the failure as Critical, then rethrows with a bare throw so the original
                // exception and its stack trace reach the caller.
                throw;
            }
        }

    }
}
