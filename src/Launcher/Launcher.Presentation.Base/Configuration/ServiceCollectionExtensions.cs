/*
 * Registers each settings object from a parsed LauncherConfiguration as a singleton instance, so
 * bootstrappers and services can take them as constructor parameters.
 */
using System;
using Launcher.Presentation.Base.Configuration.ConnectorFocus;
using Launcher.Presentation.Base.Configuration.Runtime;
using Launcher.Settings;
using Microsoft.Extensions.DependencyInjection;
using Connectors.Contracts.Settings;

namespace Launcher.Presentation.Base.Configuration
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddConfigurationDependencies(this IServiceCollection services, LauncherConfiguration configuration)
        {
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // The generic AddSingleton overload infers the service type from each property's
            // declared type, so the focus settings are registered as IConnectorFocusSettings, not
            // as the concrete class.
            services.AddSingleton(configuration.ConnectorSettings);
            services.AddSingleton(configuration.LauncherConfigurationSettings);
            services.AddSingleton(configuration.LaunchersHubSettings);
            services.AddSingleton(configuration.ConnectorFocusSettings);
            services.AddSingleton(configuration.RuntimeSettings);

            return services;
        }
    }
}
