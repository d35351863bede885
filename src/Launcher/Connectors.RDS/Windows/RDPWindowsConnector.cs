/*
 * Windows connector for plain RDP targets that have no resource. It launches mstsc through the
 * shared base and ends the session by killing the process. When the launched id no longer
 * resolves, it uses a WMI query to look for an mstsc.exe child of that process.
 */
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Microsoft.Extensions.Logging;

namespace Connectors.RDS.Windows
{
    public class RDPWindowsConnector : RDSWindowsConnectorBase
    {
        public RDPWindowsConnector(System.Guid userSessionId, IConnectorEventHandler connectorEventHandler,
            IConnectorFocusService connectorFocusService, ConnectorSettings connectorSettings,
            IConnectionSettings connectionSettings, ICredentials credentials, ILogger<RDSConnectorBase> logger,
            IProcessHelper processHelper, IResourceReader resourceReader, IFileHelper fileHelper,
            ICryptProtect cryptProtect)
            : base(userSessionId, connectorEventHandler, connectorFocusService,
                connectorSettings, connectionSettings, credentials, logger, processHelper, resourceReader, fileHelper,
                cryptProtect)
        {
        }

        protected override Task FinishProcess(int? processId)
        {
            // A null id means no process was recorded, so nothing is killed.
            if (processId != null)
            {
                ProcessHelper.KillProcess(processId.Value);
            }

            return Task.CompletedTask;
        }

        protected override Process GetProcess(int processId)
        {
            // The launched id is tried first. Only when ProcessHelper returns null is the first
            // mstsc.exe child taken; if there is none, the result is null.
            return ProcessHelper.GetProcessById(processId) ?? GetChildProcesses(processId, "Caption='mstsc.exe'").FirstOrDefault();
        }

        protected override int StartProcess(string serverUrl, string gateway)
        {
            // The static Sync lock makes launches from every connector in this family run one at a
            // time.
            lock (Sync)
            {
                return StartProcessInternal(serverUrl, gateway);
            }
        }

        private static Process[] GetChildProcesses(int processId, string searchFilter)
        {
            var processes = new System.Collections.Generic.List<Process>();
            try
            {
                var filter = !string.IsNullOrEmpty(searchFilter) ? " AND " + searchFilter : "";

                // For example, id 4321 with the mstsc filter gives "Select * From Win32_Process
                // Where ParentProcessID=4321 AND Caption='mstsc.exe'".
                using (var searcher = new ManagementObjectSearcher($"Select * From Win32_Process Where ParentProcessID={processId}{filter}"))
                using (var results = searcher.Get())
                {
                    foreach (var obj in results)
                    {
                        var pid = System.Convert.ToInt32(obj["ProcessID"]);
                        obj.Dispose();
                        // GetProcessById throws for a process that has already exited. The catch
                        // then ends the loop, and the processes gathered so far are returned.
                        var process = Process.GetProcessById(pid);
                        processes.Add(process);
                    }
                }
            }
            catch
            {
                // ignored
            }

            return processes.ToArray();
        }
    }
}
