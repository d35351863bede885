/*
 * Contract for building, starting, finding, waiting on and stopping processes, and for resolving
 * and running command-line tools.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Connectors.Contracts.Settings;

namespace Connectors.Helpers
{
    public interface IProcessHelper
    {
        ProcessStartInfo BuildProcessStartInfo(IReadOnlyDictionary<string, string> parameters, ICredentials credentials);
        int StartProcess(ProcessStartInfo processInfo);
        /// <summary>
        /// Streams standard output lines to redirectOutput; onExit receives the exit code, and
        /// standardInText is written to standard input after start.
        /// </summary>
        Process StartProcess(ProcessStartInfo processInfo, Action<string> redirectOutput,
            Action<int> onExit = null, string standardInText = null);
        Process GetProcessById(int processId);
        Process FindProcessByName(string processName, string userSessionId = null);
        Task WaitForExit(int processId);
        void KillProcess(int processId);
        string GetCommandPath(string commandName);
        Process ExecuteCommand(string commandPath, string arguments);
    }
}
