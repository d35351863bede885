/*
 * Registers the services that every OS shares: appliance clients, connector helpers, StoreFront
 * API parts, the connector factories, the user session handlers and the launcher services. Each OS
 * runner adds its own platform classes. AddMicroserviceClientLoggers separately sets the log level
 * of the appliance client namespaces from configuration. Every registration is a singleton, so
 * within one provider each service and its dependencies are built once and shared.
 */
using System;
using System.Net.Http;
using Connectors.Contracts.Connector;
using Connectors.Custom;
using Connectors.Helpers;
using Connectors.Helpers.CommandLine;
using Connectors.Horizon;
using Connectors.NetScaler;
using Connectors.NetScaler.Helpers;
using Connectors.StoreFront;
using Connectors.StoreFront.Helpers;
using Connectors.StoreFront.Helpers.Settings;
using Connectors.StoreFront.Helpers.StoreFrontApi;
using Connectors.StoreFront.Helpers.StoreFrontApi.Helpers;
using Connectors.StoreFront.Helpers.StoreFrontApi.Helpers.Interfaces;
using Connectors.StoreFront.Helpers.StoreFrontApi.Interfaces;
using Connectors.StoreFront.Helpers.StoreFrontApi.Repositories;
using Connectors.StoreFront.Helpers.StoreFrontApi.Repositories.Interfaces;
using Launcher.Handlers;
using Launcher.Handlers.Helpers;
using Launcher.HubConnections;
using Launcher.Services;
using Launcher.Services.ActivityViewModel;
using Launcher.Services.LoadBalancing;
using Launcher.Services.Session;
using Launcher.Services.Shutdown;
using LoginPi.LoginEnterprise.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MideZa.HttpClients;
using MideZa.HttpClients.Authentication;
using Serilog.Extensions.Logging;

namespace Launcher.DI.Setup
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>Registers all that the launcher runs on, on every OS; each OS's own classes come from its runner.</summary>
        public static IServiceCollection AddLayerDependencies(this IServiceCollection services, IConfiguration configuration)
        {
            // Only services is checked for null.
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            // The appliance's clients.
            services.AddSingleton<HttpClient>();
            // ServiceClient and UserSessionsClient share the single HttpClient registered above.
            services.AddSingleton<TokenManagerBootstrapper>();
            services.AddSingleton<ServiceClient>();
            services.AddSingleton<IUserSessionsClient, UserSessionsClient>();

            // Connector helpers.
            services.AddSingleton<ICommandLineBuilder, CommandLineBuilder>();
            services.AddSingleton<ICommandLinePropertiesExtractor, CommandLinePropertiesExtractor>();
            services.AddSingleton<IProcessInformationBuilder, ProcessInformationBuilder>();
            services.AddSingleton<IProcessHelper, ProcessHelper>();
            services.AddSingleton<IFileHelper, FileHelper>();
            services.AddSingleton<IResourceReader, ResourceReader>();

            // StoreFront.
            services.AddSingleton<IErrorHandler, ErrorHandler>();
            services.AddSingleton<IWebRequestHelper, WebRequestHelper>();
            services.AddSingleton<IWebHelper, WebHelper>();
            services.AddSingleton<IDataParser, DataParser>();
            services.AddSingleton<ISerializer, Serializer>();
            services.AddSingleton<ITokenRepository, TokenRepository>();
            services.AddSingleton<IServiceRepository, ServiceRepository>();
            services.AddSingleton<IStoreFrontApi, StoreFrontApi>();
            services.AddSingleton<ISettingsParser<StoreFrontSettings>, StoreFrontSettingsParser>();

            // Connectors.
            services.AddSingleton<IBrowserEmulatorFactory, BrowserEmulatorFactory>();
            // Each typed factory has its own interface, and ConnectorFactory is registered
            // alongside them.
            services.AddSingleton<ICustomConnectorFactory, CustomConnectorFactory>();
            services.AddSingleton<IHorizonConnectorFactory, HorizonConnectorFactory>();
            services.AddSingleton<IStoreFrontConnectorFactory, StoreFrontConnectorFactory>();
            services.AddSingleton<INetScalerConnectorFactory, NetScalerConnectorFactory>();
            services.AddSingleton<IConnectorFactory, ConnectorFactory>();

            // Handlers.
            services.AddSingleton<IConnectorEventHandler, ConnectorEventHandler>();
            services.AddSingleton<IUserSessionEventsHelper, UserSessionEventsHelper>();
            services.AddSingleton<IUserSessionHelper, UserSessionHelper>();
            services.AddSingleton<IUserSessionsHandler, UserSessionsHandler>();
            // Both are registered closed over Guid, the id type that the hub callbacks pass.
            services.AddSingleton<IAsyncMonitor<Guid>, AsyncMonitor<Guid>>();
            services.AddSingleton<IBlackListService<Guid>, BlackListService<Guid>>();

            // Services.
            services.AddSingleton<IUserSessionQueue, UserSessionQueue>();
            services.AddSingleton<IActivityViewModel, ActivityViewModel>();
            services.AddSingleton<ISessionService, SessionService>();
            services.AddSingleton<IRegistrationService, RegistrationService>();
            services.AddSingleton<IServerVersionService, ServerVersionService>();
            services.AddSingleton<ILoadBalancerService, LoadBalancerService>();
            services.AddSingleton<IConnectionService, ConnectionService>();
            // Registering the existing static instance means the container never builds another
            // one, so code that uses ShutdownService.Instance directly and code that resolves
            // IShutdownService reach the same object.
            services.AddSingleton<IShutdownService>(ShutdownService.Instance);

            // Returns the same collection so that calls can be chained.
            return services;
        }

        /// <summary>The appliance clients log at the level of Logging:MicroserviceClients (Warning when unset).</summary>
        public static IServiceCollection AddMicroserviceClientLoggers(this IServiceCollection services, IConfiguration configuration)
        {
            // The configured value is converted to LogLevel by the configuration binder; a missing
            // key gives Warning, and a value that does not convert throws.
            var level = configuration.GetValue("Logging:MicroserviceClients", LogLevel.Warning);
            // The filters apply only to the Serilog provider, and each matches logger categories
            // that start with the given namespace. For example, setting Debug lets both client
            // namespaces log Debug and above, while other categories keep their own levels.
            return services.AddLogging(logging => logging
                .AddFilter<SerilogLoggerProvider>(typeof(ServiceClient).Namespace, level)
                .AddFilter<SerilogLoggerProvider>(typeof(IUserSessionsClient).Namespace, level));
        }
    }
}
