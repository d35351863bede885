/*
 * Registers the time service, the layer and client-logger dependencies, and the bootstrapper chain
 * as singletons. LauncherBootstrapper is exposed only as IAsyncBootstrapper, which
 * LauncherRunnerBase resolves to start the launcher; the other bootstrappers are resolved as its
 * constructor parameters.
 */
using System;
using Launcher.DI.Setup;
using Launcher.Presentation.Base.Bootstrapping;
using Launcher.Presentation.Base.Bootstrapping.Helpers;
using MideZa.Core.Bootstrapping;
using MideZa.Core.Time;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Presentation.Base.DI
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddAllDependencies(this IServiceCollection services, IConfiguration configurations)
        {
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            services.AddSingleton<ITimeService, UtcTimeService>();

            services.AddLayerDependencies(configurations);
            services.AddMicroserviceClientLoggers(configurations);

            // Registration order here does not affect resolution, since the provider is built only
            // after all registrations, including the configuration ones added after this method.
            services.AddSingleton<IAsyncBootstrapper, LauncherBootstrapper>();
            services.AddSingleton<IRegistrationBootstrapper, RegistrationBootstrapper>();
            services.AddSingleton<ISystemConfigurationBootstrapper, SystemConfigurationBootstrapper>();
            services.AddSingleton<IConnectionBootstrapper, ConnectionBootstrapper>();
            services.AddSingleton<IConnectorFocusBootstrapper, ConnectorFocusBootstrapper>();
            services.AddSingleton<IApplianceHealthChecker, ApplianceHealthChecker>();

            return services;
        }
    }
}
