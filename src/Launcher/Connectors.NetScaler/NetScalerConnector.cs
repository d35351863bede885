/*
 * Starts a remote ICA session for one user session by signing in to a NetScaler gateway through a
 * browser emulator, downloading the ICA file for a named resource, adjusting it and starting the
 * ICA client on it. Initialize must run before Connect, because Connect launches the client on the
 * temp file path that Initialize stores in _icaFileName. Connect records the started process ID,
 * which Monitor and Cleanup then pass to the platform helper. Each failure before launch is
 * reported through OnConnectionFailed, and the method returns false.
 */
using Connectors.Contracts;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.Helpers.Extensions;
using Connectors.NetScaler.Helpers;
using Connectors.NetScaler.Helpers.Values;
using Connectors.NetScaler.Helpers.PlatformSpecific;
using Microsoft.Extensions.Logging;
using Launcher.OS.Interfaces;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using static Launcher.Resources.TextResources;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;
using NetScalerTexts = Launcher.Resources.TextResources.NetScalerConnector;

namespace Connectors.NetScaler {
    /// <summary>
    /// Connector that starts an ICA session obtained through a NetScaler gateway.
    /// </summary>
    public class NetScalerConnector : ConnectorBase, INetScalerConnector {
        private readonly IBrowserEmulatorFactory _browserEmulatorFactory;
        private readonly IFileHelper _fileHelper;
        private readonly IProcessHelper _processHelper;
        private readonly IPlatformNetscalerHelper _platformNetscalerHelper;

        /// <summary>
        /// Path of the temp ICA file, named after the session ID. It stays null until Initialize
        /// saves the file.
        /// </summary>
        private string _icaFileName;
        /// <summary>
        /// Stays null until Connect starts the client. The platform helper calls receive it as it
        /// is.
        /// </summary>
        private int? _processId;

        public NetScalerConnector(Guid userSessionId, IConnectorEventHandler connectorEventHandler, IConnectorFocusService connectorFocusService, ConnectorSettings connectorSettings, IConnectionSettings connectionSettings, ICredentials credentials, ILogger<NetScalerConnector> logger, IBrowserEmulatorFactory browserEmulatorFactory, IFileHelper fileHelper, IProcessHelper processHelper, IPlatformNetscalerHelper platformNetscalerHelper) : base(userSessionId, connectorEventHandler, connectorFocusService, connectorSettings, connectionSettings, credentials, logger) {
            _browserEmulatorFactory = browserEmulatorFactory ?? throw new ArgumentNullException(nameof(browserEmulatorFactory));
            _fileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
            _platformNetscalerHelper = platformNetscalerHelper ?? throw new ArgumentNullException(nameof(platformNetscalerHelper));
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure: server reachability,
        /// the gateway sign-in chain, resource lookup, the ICA download, then the file save. The
        /// browser emulator is disposed when the method returns, so the downloaded content is
        /// copied out as a string before the file is written.
        /// </summary>
        protected override async Task<bool> Initialize() {
            string target = ConnectionSettings.Target;
            if (!_platformNetscalerHelper.CheckServerConnectivity(target)) {
                await OnConnectionFailed(NetScalerTexts.ServerCheckFailed(target));
                return false;
            }

            using IBrowserEmulator browserEmulator = _browserEmulatorFactory.Create(target, Credentials);
            if (!await PrepareBrowserEmulator(browserEmulator)) {
                return false;
            }

            string resourceName = ConnectionSettings.Parameters["resource"];
            IcaResource icaResource = browserEmulator.GetResource(resourceName);
            if (icaResource == null) {
                await OnConnectionFailed(NetScalerTexts.NoAvailableResource(resourceName));
                return false;
            }

            // The session type is reported as soon as the resource is known, before the download,
            // so it is sent even when a later step fails.
            await OnRemoteSessionTypeDetected(icaResource.RemoteSessionType);

            string content = browserEmulator.DownloadIcaFile(icaResource);
            if (string.IsNullOrWhiteSpace(content)) {
                await OnConnectionFailed(NetScalerTexts.IcaDownloadEmpty());
                return false;
            }
            content = ModifyIcaContent(content);

            _icaFileName = _fileHelper.GetTempFile("NetScaler", $"{UserSessionId}.ica");
            // Any exception from the write is turned into a failure message that names the path,
            // instead of being passed up to the caller.
            try {
                File.WriteAllText(_icaFileName, content);
            }
            catch (Exception) {
                await OnConnectionFailed(NetScalerTexts.CantSaveIcaFile(_icaFileName));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites lines of the downloaded ICA file by key prefix. The window title becomes the
        /// session ID, which later lets the platform helper match the client process and window to
        /// this session. The resolution, connection bar, TWIMode and RemoveICAFile settings are
        /// then overridden.
        /// </summary>
        private string ModifyIcaContent(string icaContent) {
            icaContent = icaContent.ReplaceLine("Title=", $"Title={UserSessionId}");
            DisplayConfiguration displayConfiguration = new DisplayConfiguration(ConnectionSettings.Parameters["displayConfiguration"]);
            // Full screen writes a fixed value into both resolution keys. Otherwise the resolution
            // is taken from the display configuration, so a 1280x720 setting gives
            // DesiredHRES=1280 and DesiredVRES=720.
            if (displayConfiguration.IsFullScreen) {
                icaContent = icaContent.ReplaceLine("DesiredHRES=", "DesiredHRES=4294967295");
                icaContent = icaContent.ReplaceLine("DesiredVRES=", "DesiredVRES=4294967295");
            }
            else {
                icaContent = icaContent.ReplaceLine("DesiredHRES=", "DesiredHRES=" + displayConfiguration.DisplayHRes);
                icaContent = icaContent.ReplaceLine("DesiredVRES=", "DesiredVRES=" + displayConfiguration.DisplayVRes);
            }
            icaContent = icaContent.ReplaceLine("ConnectionBar=", "ConnectionBar=0");
            icaContent = icaContent.ReplaceLine("TWIMode=", "TWIMode=Off");
            icaContent = icaContent.ReplaceLine("RemoveICAFile=", "RemoveICAFile=no");
            return icaContent;
        }

        /// <summary>
        /// Returns false if the client process is not detected, and in that case no window
        /// notification is sent.
        /// </summary>
        protected override async Task<bool> Connect() {
            string icaClientPath = _platformNetscalerHelper.GetIcaClientPath();
            // A missing client executable throws instead of going through OnConnectionFailed.
            if (!File.Exists(icaClientPath)) {
                throw new ArgumentException(icaClientPath + " does not exist");
            }

            ProcessStartInfo startInfo = new ProcessStartInfo {
                FileName = icaClientPath,
                Arguments = _icaFileName,
                UseShellExecute = false
            };

            LogMessage(NetScalerTexts.StartingIcaFile());
            _processId = _processHelper.StartProcess(startInfo);
            bool processStarted = await GetProcessStatus(UserSessionId, _processId);

            if (processStarted) {
                LogMessage(NetScalerTexts.ProcessFound());
                Process process = _platformNetscalerHelper.GetWficaProcess(UserSessionId, _processId);
                NotifyNewConnectionWindow(process);
                LogMessage(NetScalerTexts.ConnectionDone());
            }
            
            return processStarted;
        }

        /// <summary>
        /// Either branch ends the connection, but only the branch where the connection opens waits
        /// for it to close first. "Done listening" is logged in both cases.
        /// </summary>
        protected override async Task Monitor() {
            bool monitoringStarted = await _platformNetscalerHelper.WaitForReceiverConnectionOpen(UserSessionId, _processId);
            if (monitoringStarted) {
                await _platformNetscalerHelper.WaitForReceiverConnectionClose(UserSessionId, _processId);
                await OnConnectionEnded(NetScalerTexts.ConnectionFinished());
            }
            else {
                await OnConnectionEnded(NetScalerTexts.WindowNotFound());
            }
            LogMessage(NetScalerTexts.DoneListening());
        }

        /// <summary>
        /// Stops the receiver connection synchronously and returns an already-completed task.
        /// </summary>
        protected override Task Cleanup() {
            _platformNetscalerHelper.StopReceiverConnection(UserSessionId, _processId);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Blocks the calling thread for two seconds before polling starts. The poll looks up the
        /// client process by session ID and process ID each time and asks the helper for its state.
        /// </summary>
        private async Task<bool> GetProcessStatus(Guid userSessionId, int? processId) {
            LogMessage(NetScalerTexts.WaitingForProcessStart());
            System.Threading.Thread.Sleep(2000);
            return await WaitForProcessStart(() => {
                var process = _platformNetscalerHelper.GetWficaProcess(userSessionId, processId);
                return _platformNetscalerHelper.GetProcessState(process, userSessionId);
            }
            );
        }

        /// <summary>
        /// A missing window is only logged as a warning and does not fail the connection.
        /// </summary>
        private void NotifyNewConnectionWindow(Process process) {
            ConnectionWindow connectionWindow = _platformNetscalerHelper.GetConnectionWindow(process, UserSessionId);
            if (connectionWindow != null) {
                LogMessage(CommonConnector.ConnectorWindowSize(connectionWindow.WindowWidth, connectionWindow.WindowHeight), LogLevel.Trace);
                OnConnectionWindowCreated(connectionWindow);
            }
            else {
                LogMessage(NetScalerTexts.ConnectionWindowCannotBeFound(), LogLevel.Warning);                
            }
        }

        /// <summary>
        /// Runs the gateway sequence in order: read login fields, log in, set ICA from the login
        /// result, read configuration, authenticate. Each step depends on the one before it, and
        /// each failure reports its own message and stops the sequence.
        /// </summary>
        private async Task<bool> PrepareBrowserEmulator(IBrowserEmulator browserEmulator) {
            LoginPageFields loginPageFields = browserEmulator.GetLoginPageFields();
            if (loginPageFields == null) {
                await OnConnectionFailed(NetScalerTexts.LoginFieldsCantBeRetrieved());
                return false;
            }
            LoginResult loginResult = browserEmulator.Login(loginPageFields);
            if (!loginResult.Success) {
                await OnConnectionFailed(NetScalerTexts.WrongCredentials());
                return false;
            }

            if (!browserEmulator.SetIca(loginResult)) {
                await OnConnectionFailed(NetScalerTexts.UnableToSetIca());
                return false;
            }
            if (!browserEmulator.ReadConfiguration()) {
                await OnConnectionFailed(NetScalerTexts.ReadingConfigurationFailed());
                return false;
            }
            if (!browserEmulator.Authenticate()) {
                await OnConnectionFailed(NetScalerTexts.AuthenticationFailed());
                return false;
            }
            return true;
        }
    }
}
