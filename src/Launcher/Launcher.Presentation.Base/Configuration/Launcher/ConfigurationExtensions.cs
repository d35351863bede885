/*
 * Reads the launcher version, name and server URL into a LauncherConfigurationSettings.
 */
using System;
using Launcher.Settings;
using Microsoft.Extensions.Configuration;

namespace Launcher.Presentation.Base.Configuration.Launcher
{
    public static class ConfigurationExtensions
    {
        public static LauncherConfigurationSettings GetLauncherConfigurationSettings(this IConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            string launcherVersion = configuration.GetValue<string>("Settings:LauncherVersion");

            string launcherName = configuration.GetValue<string>("Settings:LauncherName");

            // ServerUrl is a root key, not under Settings; a missing key yields null, and a
            // present value is converted to Uri, throwing if that conversion fails.
            Uri serverUrl = configuration.GetValue<Uri>("ServerUrl");

            return new LauncherConfigurationSettings
            {
                LauncherVersion = launcherVersion,
                LauncherName = launcherName,
                ServerUrl = serverUrl
            };
        }
    }
}
