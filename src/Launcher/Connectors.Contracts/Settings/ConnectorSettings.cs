/*
 * Launcher-wide connector timings, exit code and client paths, set once through the constructor.
 */
namespace Connectors.Contracts.Settings
{
    public class ConnectorSettings
    {
        public int ConnectionEndedExitCode { get; }
        public int SendConnectionEndedAfter { get; }
        /// <summary>
        /// Milliseconds; ConnectorBase divides it by CheckInterval to get the poll count and passes
        /// CheckInterval to Task.Delay.
        /// </summary>
        public int WaitTimeout { get; }
        public int CheckInterval { get; }
        public string RDPClientPath { get; }
        public string ReceiverPath { get; }

        /// <summary>
        /// No value is validated, so a CheckInterval of zero reaches the division in ConnectorBase.
        /// </summary>
        public ConnectorSettings(int waitTimeout, int checkInterval, int connectionEndedExitCode, int sendConnectionEndedAfter, string rdpClientPath = null, string receiverPath = null)
        {
            ConnectionEndedExitCode = connectionEndedExitCode;
            SendConnectionEndedAfter = sendConnectionEndedAfter;
            WaitTimeout = waitTimeout;
            CheckInterval = checkInterval;
            RDPClientPath = rdpClientPath;
            ReceiverPath = receiverPath;

        }
    }
}
