/*
 * Builds LaunchersHubSettings, holding the hub URL and the retry policy that LauncherBootstrapper
 * uses.
 */
using System;
using MideZa.Core.Extensions.Configuration;
using Microsoft.Extensions.Configuration;

namespace Launcher.Presentation.Base.Configuration.LaunchersHub
{
    public static class ConfigurationExtensions
    {
        public static Settings.LaunchersHubSettings GetLaunchersHubSettings(this IConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Defaults apply when keys are missing: 30 attempts and a 1 second delay, converted to
            // a TimeSpan below.
            int maxReconnectAttempts = configuration.GetValue<int>("Reconnection:MaxAttempts", 30);
            int reconnectionDelay = configuration.GetValue<int>("Reconnection:DelayInSeconds", 1);

            // GetMicroServiceUrl receives the hub key and the ServerUrl key; new Uri throws if the
            // string it returns is null or not an absolute URI.
            return new Settings.LaunchersHubSettings(new Uri(configuration.GetMicroServiceUrl("Services:LaunchersHubUrl", "ServerUrl")),
                                                     maxReconnectAttempts,
                                                     TimeSpan.FromSeconds(reconnectionDelay));
        }
    }
}
