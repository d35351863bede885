/*
 * Windows connector used when a resource is set. After launching mstsc from the RDP file, it
 * watches for about five seconds for another mstsc process and tracks that one if it appears. To
 * close, it first asks IRDPWindowHelper to close the session's window, and it kills the process
 * only when that close is not confirmed. Process lookup falls back from the id to a search by name
 * with the session id.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.RDS.Windows;
using Connectors.Win32Helpers;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.RDS.Windows
{
    public class RDSWindowsConnector : RDSWindowsConnectorBase
    {
        private readonly IRDPWindowHelper _rdpWindowHelper;

        public RDSWindowsConnector(System.Guid userSessionId, IConnectorEventHandler connectorEventHandler,
            IConnectorFocusService connectorFocusService, ConnectorSettings connectorSettings,
            IConnectionSettings connectionSettings, ICredentials credentials, ILogger<RDSConnectorBase> logger,
            IProcessHelper processHelper, IResourceReader resourceReader, IFileHelper fileHelper,
            ICryptProtect cryptProtect, IRDPWindowHelper rdpWindowHelper)
            : base(userSessionId, connectorEventHandler, connectorFocusService,
                connectorSettings, connectionSettings, credentials, logger, processHelper, resourceReader, fileHelper,
                cryptProtect)
        {
            _rdpWindowHelper = rdpWindowHelper ?? throw new ArgumentNullException(nameof(rdpWindowHelper));
        }

        protected override async Task FinishProcess(int? processId)
        {
            // The close is keyed by session id, so it is tried even when no process id is known.
            if (await _rdpWindowHelper.CloseWindow(UserSessionId))
            {
                LogMessage(TextResources.RdsConnector.WindowClosed(UserSessionId), LogLevel.Information);
            }
            else
            {
                LogMessage(TextResources.RdsConnector.NoCloseConfirmationForWindow(UserSessionId), LogLevel.Warning);

                // Killing is the fallback; with no known id, nothing more is done.
                if (processId != null)
                {
                    ProcessHelper.KillProcess(processId.Value);
                }
            }
        }

        protected override System.Diagnostics.Process GetProcess(int processId)
        {
            var process = ProcessHelper.GetProcessById(processId);
            if (process == null)
            {
                process =
                    ProcessHelper.FindProcessByName("mstsc",
                        UserSessionId.ToString());
            }

            return process;
        }

        protected override int StartProcess(string serverUrl, string gateway)
        {
            lock (Sync)
            {
                // Captured before launch so that only mstsc processes started at or after this
                // moment count.
                var processStart = DateTime.Now;
                var id = StartProcessInternal(serverUrl, gateway);
                int? mstscPID;
                do
                {
                    // Polls every 100 ms for up to about 5 seconds for an mstsc process other than
                    // the launched one. For example, with launch id 100, a new mstsc with id 200
                    // seen after 1.2 s makes the method return 200. If none appears, it returns
                    // 100.
                    mstscPID = System.Diagnostics.Process.GetProcesses()
                        .FirstOrDefault(x => x.ProcessName == "mstsc" && x.Id != id && x.StartTime >= processStart)?.Id;

                    Thread.Sleep(100);
                } while (mstscPID == null && DateTime.Now < processStart.AddSeconds(5));

                return mstscPID ?? id;
            }
        }
    }
}
