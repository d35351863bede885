/*
 * Immutable aggregate of the five settings objects parsed from configuration;
 * ConfigurationExtensions builds it and AddConfigurationDependencies registers each property as a
 * singleton.
 */
using System;
using Launcher.Presentation.Base.Configuration.ConnectorFocus;
using Launcher.Presentation.Base.Configuration.Runtime;
using Launcher.Settings;
using Connectors.Contracts.Settings;

namespace Launcher.Presentation.Base.Configuration
{
    public class LauncherConfiguration
    {
        public ConnectorSettings ConnectorSettings { get; }
        public LaunchersHubSettings LaunchersHubSettings { get; }
        /// <summary>
        /// Held by interface type, which is the type AddConfigurationDependencies registers it
        /// under and the type ConnectorFocusBootstrapper requests.
        /// </summary>
        public IConnectorFocusSettings ConnectorFocusSettings { get; }
        public LauncherConfigurationSettings LauncherConfigurationSettings { get; }
        public RuntimeSettings RuntimeSettings { get; }

        public LauncherConfiguration(ConnectorSettings connectorSettings, LaunchersHubSettings launchersHubSettings, IConnectorFocusSettings connectorFocusSettings,
                                     LauncherConfigurationSettings launcherConfigurationSettings, RuntimeSettings runtimeSettings)
        {
            // Every argument is required, so code reading these properties never sees null; a
            // settings method that returned null would fail here during configuration parsing.
            ConnectorSettings = connectorSettings ?? throw new ArgumentNullException(nameof(connectorSettings));
            LaunchersHubSettings = launchersHubSettings ?? throw new ArgumentNullException(nameof(launchersHubSettings));
            ConnectorFocusSettings = connectorFocusSettings ?? throw new ArgumentNullException(nameof(connectorFocusSettings));
            LauncherConfigurationSettings = launcherConfigurationSettings ?? throw new ArgumentNullException(nameof(launcherConfigurationSettings));
            RuntimeSettings = runtimeSettings ?? throw new ArgumentNullException(nameof(runtimeSettings));
        }
    }
}
