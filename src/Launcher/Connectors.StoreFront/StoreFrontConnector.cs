/*
 * Runs one remote session through the ConnectorBase hooks. Initialize parses settings, checks the
 * server, applies the TLS and proxy settings process-wide, lists the published resources and
 * downloads the ICA text for the one that matches. Connect rewrites that text, launches it and
 * waits for the client process. Monitor waits for the receiver connection to open and close, and
 * Cleanup stops it. Connect refuses to run unless Initialize has stored _icaContent and
 * _storeFrontSettings, and Monitor and Cleanup pass along the _processId that Connect stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.Helpers.Extensions;
using Connectors.StoreFront.Helpers;
using Connectors.StoreFront.Helpers.Settings;
using Microsoft.Extensions.Logging;
using StoreFrontApiEntities = Connectors.StoreFront.Helpers.StoreFrontApi.Entities;
using StoreFrontApiInterfaces = Connectors.StoreFront.Helpers.StoreFrontApi.Interfaces;
using Connectors.StoreFront.Helpers.PlatformSpecific;
using Launcher.OS.Interfaces;
using Launcher.Resources;
using ICredentials = Connectors.Contracts.Settings.ICredentials;

namespace Connectors.StoreFront
{
    public class StoreFrontConnector : ConnectorBase, IStoreFrontConnector
    {
        private readonly StoreFrontApiInterfaces.IStoreFrontApi _storeFrontApi;
        private readonly IProcessHelper _processHelper;
        private readonly IErrorHandler _errorHandler;
        private readonly ISettingsParser<StoreFrontSettings> _settingsParser;
        private readonly IPlatformStoreFrontHelper _platformStoreFrontHelper;
        /// <summary>
        /// Set when the connector is constructed. KillProcess compares process start times against
        /// it so that only processes started after this instance existed are killed.
        /// </summary>
        private readonly DateTime _instanceLifeTimeStart = DateTime.Now;

        /// <summary>
        /// Set only at the end of a successful Initialize. Connect replaces it with the rewritten
        /// text before launching.
        /// </summary>
        private string _icaContent;
        private StoreFrontSettings _storeFrontSettings;
        /// <summary>
        /// Holds the id returned by LaunchICA and stays null until Connect runs. The platform
        /// helper receives it for process lookup, waiting and stopping.
        /// </summary>
        private int? _processId;

        public StoreFrontConnector(Guid userSessionId, 
                                   IConnectorEventHandler connectorEventHandler, 
                                   IConnectorFocusService connectorFocusService,
                                   ConnectorSettings connectorSettings,
                                   IConnectionSettings connectionSettings,
                                   ICredentials credentials,
                                   ILogger<StoreFrontConnector> logger,
                                   StoreFrontApiInterfaces.IStoreFrontApi storeFrontApi,
                                   IProcessHelper processHelper, 
                                   IErrorHandler errorHandler,
                                   ISettingsParser<StoreFrontSettings> settingsParser,
                                   IPlatformStoreFrontHelper platformStoreFrontHelper)
            : base(userSessionId, connectorEventHandler, connectorFocusService, connectorSettings, connectionSettings, credentials, logger)
        {
            _storeFrontApi = storeFrontApi ?? throw new ArgumentNullException(nameof(storeFrontApi));
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
            _errorHandler = errorHandler ?? throw new ArgumentNullException(nameof(errorHandler));
            _settingsParser = settingsParser ?? throw new ArgumentNullException(nameof(settingsParser));
            _platformStoreFrontHelper = platformStoreFrontHelper ?? throw new ArgumentNullException(nameof(platformStoreFrontHelper));
        }

        protected override async Task<bool> Initialize()
        {
            LogMessage(TextResources.StoreFrontConnector.StartingConnection(UserSessionId), LogLevel.Information);

            LogMessage(TextResources.StoreFrontConnector.ParsingSettings(), LogLevel.Trace);
            StoreFrontSettings settings = _settingsParser.Parse(Credentials, ConnectionSettings);

            // RelativeOrAbsolute also lets relative strings through. Such a value then fails at
            // new Uri(settings.Url) inside the GetResources try and is reported as
            // CantRetrieveResources.
            if (!Uri.IsWellFormedUriString(settings.Url, UriKind.RelativeOrAbsolute))
            {
                LogMessage(TextResources.StoreFrontConnector.NotValidUri(settings.Url), LogLevel.Critical);
                throw _errorHandler.ThrowBadFormat(settings.Url, "valid URI");
            }

            // An unreachable server ends with OnConnectionFailed and false, while a malformed URL
            // throws.
            if (!_platformStoreFrontHelper.CheckServerConnectivity(settings.Url))
            {
                await OnConnectionFailed(TextResources.StoreFrontConnector.ServerCheckFailed(settings.Url));
                return false;
            }

            // Configure ServicePointManager with the wanted Security protocol features.
            try
            {
                // Zero means no protocols were requested. The OR only adds flags and never removes
                // them: an existing Tls12 plus a requested Tls13 leaves both enabled for every
                // request in the process.
                if (settings.SecurityProtocolTypes != 0)
                {
                    // Append the wanted types of protocols to the already present ServicePointManager.SecurityProtocol.
                    ServicePointManager.SecurityProtocol |= settings.SecurityProtocolTypes;
                }
            }
            catch (Exception)
            {
                // The exception reports both the requested value and the protocols already
                // enabled.
                throw _errorHandler.ThrowSecurityProtocolError(
                    settings.SecurityProtocolTypes.ToString(), ServicePointManager.SecurityProtocol.ToString());
            }

            string resource = settings.Resource;
            // This check runs before any API call, so a missing resource name fails without
            // touching the network.
            if (string.IsNullOrEmpty(resource))
            {
                LogMessage($"{TextResources.StoreFrontConnector.MissingArgument()}\r\n{TextResources.StoreFrontConnector.DefineResourceArgument()}", LogLevel.Information);
                throw _errorHandler.ThrowRequiredParameterMissed("resource");
            }

            // The API receives the parsed settings before the proxy is set and before GetResources
            // runs. SetProxy changes WebRequest.DefaultWebProxy for the whole process.
            _storeFrontApi.Initialize(settings);
            LogMessage(TextResources.StoreFrontConnector.SettingProxySettings(), LogLevel.Trace);
            SetProxy(settings);

            LogMessage(TextResources.StoreFrontConnector.GettingAvailableResources(), LogLevel.Trace);
            List<StoreFrontApiEntities.AvailableResource> availableResources;
            try
            {
                // An AuthenticationException becomes a wrong-credentials message and any other
                // failure a generic one. Both return false instead of throwing.
                availableResources = await _storeFrontApi.GetResources(new Uri(settings.Url));
            }
            catch (AuthenticationException)
            {
                await OnConnectionFailed(TextResources.StoreFrontConnector.WrongCredentials());
                return false;
            }
            catch (Exception)
            {
                await OnConnectionFailed(TextResources.StoreFrontConnector.CantRetrieveResources());
                return false;
            }

            // A list that is null or empty throws, unlike the other lookup failures, which return
            // false.
            if (availableResources == null || availableResources.Count == 0)
            {
                throw _errorHandler.ThrowNoRequiredData(TextResources.StoreFrontConnector.AvailableResources());
            }

            if (settings.DisplayResources)
            {
                LogMessage($"{TextResources.StoreFrontConnector.AvailableResources()}:\r\n", LogLevel.Information);
                // Titles that are null are logged as "<null>" so that each resource still gets a
                // line.
                availableResources.ForEach(r => LogMessage((r.Title ?? "<null>"), LogLevel.Information));
                LogMessage(TextResources.StoreFrontConnector.AvailableResourcesDisplayed(), LogLevel.Information);
            }

            LogMessage(TextResources.StoreFrontConnector.FindingIcaFile(), LogLevel.Trace);

            var foundResource = FindResource(availableResources, resource);
            if (foundResource == null)
            {
                await OnConnectionFailed(TextResources.StoreFrontConnector.RequiredResourceNotFound(resource));
                return false;
            }

            // The session type is reported before the ICA address is checked, so it goes out even
            // if a later step throws.
            await OnRemoteSessionTypeDetected(foundResource.RemoteSessionType);

            var icaFilePath = foundResource.ICAAddress;
            if (icaFilePath == null)
            {
                throw _errorHandler.ThrowNoRequiredData(TextResources.StoreFrontConnector.IcaFileNotFound());
            }

            LogMessage(TextResources.StoreFrontConnector.GettingIcaFileContent(), LogLevel.Trace);
            var icaContent = await _storeFrontApi.GetICAContent(icaFilePath, new Uri(settings.Url));

            if (icaContent == null)
            {
                throw _errorHandler.ThrowNoRequiredData(TextResources.StoreFrontConnector.IcaContentNotFound());
            }

            // Local resource permissions are set only when the value is exactly "true". Any of the
            // four security keys that is absent defaults to "0".
            if (settings.ConnectorParameters.TryGetValue("configlocalres", out string configLocalRes) && configLocalRes == "true")
            {
                if (!settings.ConnectorParameters.TryGetValue("filesecurity", out string filesecurity))
                    filesecurity = "0";

                if (!settings.ConnectorParameters.TryGetValue("micwebcsecurity", out string micwebcsecurity))
                    micwebcsecurity = "0";

                if (!settings.ConnectorParameters.TryGetValue("usbothersecurity", out string usbothersecurity))
                    usbothersecurity = "0";

                if (!settings.ConnectorParameters.TryGetValue("pdasecurity", out string pdasecurity))
                    pdasecurity = "0";

                await _platformStoreFrontHelper.SetConnectionPermissions(filesecurity, micwebcsecurity, usbothersecurity, pdasecurity);
            }

            // Both fields are stored only after every check has passed, so after a failed
            // Initialize, Connect throws on the empty content.
            _icaContent = icaContent;
            _storeFrontSettings = settings;
            return true;
        }

        protected override async Task<bool> Connect()
        {
            if (string.IsNullOrWhiteSpace(_icaContent))
            {
                throw _errorHandler.ThrowNoRequiredData(TextResources.StoreFrontConnector.IcaContentNotFound());
            }
            if (_storeFrontSettings == null)
            {
                throw _errorHandler.ThrowNoRequiredData(TextResources.StoreFrontConnector.NoRequiredData(nameof(_storeFrontSettings)));
            }

            LogMessage(TextResources.StoreFrontConnector.RunningIcaFile(), LogLevel.Trace);
            // The rewritten text overwrites the stored content, and that rewritten version is what
            // LaunchICA launches.
            _icaContent = ModifyIcaContent(_icaContent);
            _processId = _storeFrontApi.LaunchICA(UserSessionId, _icaContent);

            LogMessage(TextResources.StoreFrontConnector.GettingCitrixProcessStatus(), LogLevel.Information);
            // A null process means the client never started or was killed, and Connect returns
            // false. Otherwise the window is reported and Connect returns true even if no window
            // is found.
            var process = await GetProcessStatus(UserSessionId, _processId);
            var isConnected = process != null;

            if (process != null)
            {
                NotifyNewConnectionWindow(process);
                LogMessage(TextResources.StoreFrontConnector.ConnectionDone(), LogLevel.Information);
            }

            return isConnected;
        }

        private string ModifyIcaContent(string icaContent)
        {
            // The session id goes into Title, the same id that the platform helper receives for
            // process and window lookups.
            icaContent = icaContent.ReplaceLine("Title=", $"Title={UserSessionId}");

            var displayConfig = new DisplayConfiguration(ConnectionSettings.Parameters["displayConfiguration"]);
            // In full screen, both resolution lines get the fixed value. Otherwise they get the
            // configured sizes, for example DesiredHRES=1920 and DesiredVRES=1080.
            if (displayConfig.IsFullScreen)
            {
                icaContent = icaContent.ReplaceLine("DesiredHRES=", "DesiredHRES=4294967295");
                icaContent = icaContent.ReplaceLine("DesiredVRES=", "DesiredVRES=4294967295");
            }
            else
            {
                icaContent = icaContent.ReplaceLine("DesiredHRES=", $"DesiredHRES={displayConfig.DisplayHRes}");
                icaContent = icaContent.ReplaceLine("DesiredVRES=", $"DesiredVRES={displayConfig.DisplayVRes}");
            }

            // These three lines are forced whatever the server sent.
            icaContent = icaContent.ReplaceLine("ConnectionBar=", "ConnectionBar=0");
            icaContent = icaContent.ReplaceLine("TWIMode=", "TWIMode=Off");
            icaContent = icaContent.ReplaceLine("RemoveICAFile=", "RemoveICAFile=no");

            return icaContent;
        }

        protected override async Task Monitor()
        {
            // If the open is never detected, the session ends with WindowNotFound and does not
            // wait for a close. Both paths call OnConnectionEnded and then log.
            if (await _platformStoreFrontHelper.WaitForReceiverConnectionOpen(UserSessionId, _processId))
            {
                await _platformStoreFrontHelper.WaitForReceiverConnectionClose(UserSessionId, _processId);
                await OnConnectionEnded(TextResources.StoreFrontConnector.ConnectionFinished());
            }
            else
            {
                await OnConnectionEnded(TextResources.StoreFrontConnector.WindowNotFound());
            }
            LogMessage(TextResources.StoreFrontConnector.DoneListening(), LogLevel.Information);
        }

        private async Task<Process> GetProcessStatus(Guid userSessionId, int? processId)
        {
            LogMessage(TextResources.StoreFrontConnector.WaitingForProcessStart(), LogLevel.Information);
            Process wfica = null;
            Process receiver = null;

            // Thread.Sleep blocks the calling thread for two seconds before polling begins.
            Thread.Sleep(2000);
            // The lambda re-queries both processes on each attempt, so after the wait wfica and
            // receiver hold the results of the last lookup.
            var isProcessStarted = await WaitForProcessStart(() =>
            {
                wfica = _platformStoreFrontHelper.GetWficaProcess(userSessionId, processId);
                receiver = _platformStoreFrontHelper.GetReceiverProcess();
                return _platformStoreFrontHelper.GetProcessState(wfica, UserSessionId);
            });

            if (isProcessStarted)
            {
                LogMessage(TextResources.StoreFrontConnector.ProcessFound(), LogLevel.Information);
                return wfica;
            }

            // With a receiver and no window title, it is logged as a failed start. With a title,
            // it is logged as a crash that shows a message box. Either way the kill is subject to
            // the age check in KillProcess, and the method returns null.
            if (receiver != null && receiver.MainWindowTitle.Length == 0)
            {
                KillProcess(receiver);
                LogMessage(TextResources.StoreFrontConnector.ProcessFailedToStart(ProcessesEnum.Wfica32), LogLevel.Error);
            }

            if (receiver != null && receiver.MainWindowTitle.Length > 0)
            {
                KillProcess(receiver);
                LogMessage(TextResources.StoreFrontConnector.ProcessCrash(receiver.ProcessName, "MessageBox with error message."), LogLevel.Error);
            }
            return null;
        }

        /// <summary>
        /// For example, a receiver started two seconds after this connector was built is killed,
        /// while one started a minute earlier is left running.
        /// </summary>
        private void KillProcess(Process process)
        {
            // Kill only if the process was not started by prior instance of the Connector.
            // Checking against process start time.
            if (process.StartTime > _instanceLifeTimeStart)
            {
                _processHelper.KillProcess(process.Id);
            }
        }

        protected override Task Cleanup()
        {
            // _processId is still null here if Connect never ran.
            _platformStoreFrontHelper.StopReceiverConnection(UserSessionId, _processId);
            return Task.CompletedTask;
        }

        private void NotifyNewConnectionWindow(Process process)
        {
            // A window that is not found only produces a warning, and the connection still counts
            // as made.
            var connectionWindow = _platformStoreFrontHelper.GetConnectionWindow(process, UserSessionId);
            if (connectionWindow != null)
            {
                LogMessage(TextResources.CommonConnector.ConnectorWindowSize(
                    connectionWindow.WindowWidth, connectionWindow.WindowHeight), LogLevel.Trace);
                OnConnectionWindowCreated(connectionWindow);
            }
            else
            {
                LogMessage(TextResources.StoreFrontConnector.ConnectionWindowCannotBeFound(), LogLevel.Warning);
            }
        }

        /// <summary>
        /// NoProxy takes precedence over Proxy, and new WebProxy() has no address. When neither is
        /// set, the current process-wide default is left as it is.
        /// </summary>
        private static void SetProxy(StoreFrontSettings settings)
        {
            if (settings.NoProxy)
            {
                WebRequest.DefaultWebProxy = new WebProxy();
            }
            else if (settings.Proxy != null)
            {
                WebRequest.DefaultWebProxy = new WebProxy(settings.Proxy, settings.ProxyPort);
            }
        }

        /// <summary>
        /// Six passes run in order, and the first match wins: exact StoreWebTitle, exact Title,
        /// case-insensitive StoreWebTitle, case-insensitive Title, Id suffix, then case-insensitive
        /// Id suffix. For example, "notepad" against Title "Notepad" with Id "Store.notepad"
        /// matches in pass four. Within a pass, list order breaks ties.
        /// </summary>
        private static StoreFrontApiEntities.AvailableResource FindResource(List<StoreFrontApiEntities.AvailableResource> resources, string resource)
        {
            return resources.FirstOrDefault(r => r.StoreWebTitle == resource)
                ?? resources.FirstOrDefault(r => r.Title == resource)
                ?? resources.FirstOrDefault(r => string.Equals(r.StoreWebTitle, resource, StringComparison.CurrentCultureIgnoreCase))
                ?? resources.FirstOrDefault(r => string.Equals(r.Title, resource, StringComparison.CurrentCultureIgnoreCase))
                ?? resources.FirstOrDefault(r => r.Id != null && r.Id.EndsWith(resource))
                ?? resources.FirstOrDefault(r => r.Id != null && r.Id.EndsWith(resource, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
