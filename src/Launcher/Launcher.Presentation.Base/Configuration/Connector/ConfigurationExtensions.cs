/*
 * Reads the ConnectorSettings section into a ConnectorSettings object built from six positional
 * constructor arguments.
 */
using System;
using Connectors.Contracts.Settings;
using Microsoft.Extensions.Configuration;

namespace Launcher.Presentation.Base.Configuration.Connector
{
    public static class ConfigurationExtensions
    {
        public static ConnectorSettings GetConnectorSettings(this IConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // GetValue<int> yields 0 for a missing key and throws when a value cannot be converted
            // to an int, so absent timeouts and codes arrive as zero.
            int waitTimeout = configuration.GetValue<int>("ConnectorSettings:WaitTimeout");
            int checkInterval = configuration.GetValue<int>("ConnectorSettings:CheckInterval");
            int customConnectorExitCode = configuration.GetValue<int>("ConnectorSettings:CustomConnector:ConnectionEndedExitCode");
            int customConnectorEventDelay = configuration.GetValue<int>("ConnectorSettings:CustomConnector:SendConnectionEndedAfter");
            // String values come back null when the key is missing.
            string rdpClientFileName = configuration.GetValue<string>("ConnectorSettings:RDPClientPath");
            string receiverPath = configuration.GetValue<string>("ConnectorSettings:ReceiverPath");

            // Argument order must match the ConnectorSettings constructor, since the four ints
            // share one type and a swap would still compile.
            return new ConnectorSettings(waitTimeout, checkInterval, customConnectorExitCode, customConnectorEventDelay, rdpClientFileName, receiverPath);
        }
    }
}
