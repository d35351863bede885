using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Helpers.Window;
using Launcher.OS.Interfaces;

namespace Connectors.StoreFront.Helpers.PlatformSpecific
{
    /// <summary>
    /// Platform specific operations
    /// </summary>
    public interface IPlatformStoreFrontHelper
    {
        /// <summary>
        /// Check the connectivity with the StoreFront server and report the result on the logger
        /// </summary>
        /// <param name="serverUrl">The server url</param>
        /// <returns>True if the connectivity is OK</returns>
        bool CheckServerConnectivity(string serverUrl);

        /// <summary>
        /// Applies one security setting per device group named by each parameter, passed through as
        /// strings. The result is a Task, so callers must await it before any step that depends on
        /// these settings being in place.
        /// </summary>
        Task SetConnectionPermissions(string fileSecurity, string micWebSecurity, string usbotherSecurity, string pdaSecurity);

        /// <summary>
        /// The ICA client location differs per platform, so callers get it from this helper instead
        /// of building the path themselves.
        /// </summary>
        string GetIcaClientPath();

        /// <summary>
        /// Method to verify if the Citrix main window opens or closes
        /// </summary>
        /// <param name="userSessionId">User session Id value for the process</param>
        /// <param name="processId">The PID, only used in Linux. Should be null otherwise.</param>
        /// <returns>Returns when the window is open </returns>
        Task<bool> WaitForReceiverConnectionOpen(Guid userSessionId, int? processId);
        
        /// <summary>
        /// Method to verify if the Citrix main window opens or closes
        /// </summary>
        /// <param name="userSessionId">User session Id value for the process</param>
        /// <param name="processId">The PID, only used in Linux. Should be null otherwise.</param>
        Task WaitForReceiverConnectionClose(Guid userSessionId, int? processId);

        /// <summary>
        /// Close the window handled by this class
        /// </summary>
        /// <param name="userSessionId">User session Id value for the process</param>
        /// <param name="processId">The PID, only used in Linux. Should be null otherwise.</param>
        void StopReceiverConnection(Guid userSessionId, int? processId);

        /// <summary>
        /// Gets the running process for wfica32
        /// </summary>
        /// <param name="userSessionId">The user session id for individual file handling</param>
        /// <param name="processId">The PID, only used in Linux. Should be null otherwise.</param>
        /// <returns>The process</returns>
        System.Diagnostics.Process GetWficaProcess(Guid userSessionId, int? processId);

        /// <summary>
        /// Determines what the state of the wfica process is
        /// </summary>
        /// <param name="process">wfica32 process</param>
        /// <param name="userSessionId">user session id</param>
        /// <returns>the state of the process</returns>
        ProcessState GetProcessState(System.Diagnostics.Process process, Guid userSessionId);
        

        /// <summary>
        /// Gets the running process for Receiver
        /// </summary>
        /// <returns>The process</returns>
        System.Diagnostics.Process GetReceiverProcess();

        /// <summary>
        /// Returns the ConnectionWindow associated with the ICA connection.
        /// </summary>
        /// <param name="process">The process for which we want to get the connection window</param>
        /// <param name="userSessionId">Value use to disambiguate window detection in individual file handling</param>
        ConnectionWindow GetConnectionWindow(System.Diagnostics.Process process, Guid userSessionId);
    }
}
