/*
 * Builds the complete LauncherConfiguration from an IConfiguration by calling each
 * section-specific extension method and bundling the results. Before reading the sections, it sets
 * the RestartMachineOnError flag on the shutdown service's shared instance as a side effect.
 */
using System;
using Launcher.Presentation.Base.Configuration.Connector;
using Launcher.Presentation.Base.Configuration.ConnectorFocus;
using Launcher.Presentation.Base.Configuration.Launcher;
using Launcher.Presentation.Base.Configuration.LaunchersHub;
using Launcher.Presentation.Base.Configuration.Runtime;
using Launcher.Services.Shutdown;
using Microsoft.Extensions.Configuration;

namespace Launcher.Presentation.Base.Configuration
{
    public static class ConfigurationExtensions
    {
        public static LauncherConfiguration GetLauncherConfiguration(this IConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Only the exact string true enables the flag; True, TRUE, 1 or a missing key all
            // leave it false.
            ShutdownService.Instance.RestartMachineOnError = configuration["Settings:RestartOnError"] == "true";

            Connectors.Contracts.Settings.ConnectorSettings connectorSettings = configuration.GetConnectorSettings();
            Settings.LaunchersHubSettings launchersHubSettings = configuration.GetLaunchersHubSettings();
            IConnectorFocusSettings connectorFocusSettings = configuration.GetConnectorFocusSettings();
            RuntimeSettings runtimeSettings = configuration.GetRuntimeSettings();
            Settings.LauncherConfigurationSettings launcherConfigurationSettings = configuration.GetLauncherConfigurationSettings();

            // The LauncherConfiguration constructor throws if any of these returned null.
            return new LauncherConfiguration(connectorSettings, launchersHubSettings, connectorFocusSettings, launcherConfigurationSettings, runtimeSettings);
        }
    }
}
