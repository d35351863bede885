/*
 * Hides the parts of running a Receiver connection that depend on the operating system: checking
 * the server, finding the client, waiting for or stopping the connection, and reading the client
 * process state and window. The Linux implementation relies on the optional process id, while the
 * Windows one ignores it and works by session id.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Connectors.Contracts;
using Launcher.OS.Interfaces;

namespace Connectors.NetScaler.Helpers.PlatformSpecific
{
    public interface IPlatformNetscalerHelper
    {
        bool CheckServerConnectivity(string serverUrl);
        string GetIcaClientPath();
        Task<bool> WaitForReceiverConnectionOpen(Guid userSessionId, int? processId);
        Task WaitForReceiverConnectionClose(Guid userSessionId, int? processId);
        void StopReceiverConnection(Guid userSessionId, int? processId);
        Process GetWficaProcess(Guid userSessionId, int? processId);

        ProcessState GetProcessState(Process process, Guid userSessionId);
        ConnectionWindow GetConnectionWindow(Process process, Guid userSessionId);
    }
}
