using System;
using System.Collections.Generic;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Launcher.Console;
using Launcher.DI.Setup;
using Launcher.Presentation.Base.Configuration;
using Launcher.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Tests.Support
{
    /// <summary>The launcher's container as the Linux runner builds it, with the connector events recorded.</summary>
    public static class LauncherServices
    {
        public static readonly string Stubs = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppContext.BaseDirectory, "../../../../../stubs"));

        public static IServiceProvider Create(RecordingEventHandler events, IDictionary<string, string> settings = null)
        {
            var values = new Dictionary<string, string>
            {
                ["ServerUrl"] = ApplianceHost.Url.ToString(),
                ["Settings:LauncherName"] = "test-launcher",
                ["ConnectorSettings:WaitTimeout"] = "20000",
                ["ConnectorSettings:CheckInterval"] = "200",
                ["ConnectorSettings:RDPClientPath"] = "/usr/bin/xfreerdp",
                ["ConnectorSettings:ReceiverPath"] = System.IO.Path.Combine(Stubs, "wfica"),
                ["ConnectorSettings:CustomConnector:ConnectionEndedExitCode"] = "7",
                ["ConnectorSettings:CustomConnector:SendConnectionEndedAfter"] = "100"
            };
            foreach (var setting in settings ?? new Dictionary<string, string>())
            {
                values[setting.Key] = setting.Value;
            }

            var configuration = new ConfigurationBuilder().AddInMemoryCollection(values).Build();
            var launcherConfiguration = configuration.GetLauncherConfiguration();
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddSingleton<IConfiguration>(configuration);
            services.AddSingleton(new LauncherServerVersion());
            services.AddLayerDependencies(configuration).AddConfigurationDependencies(launcherConfiguration);
            new TestLinuxRunner().AddDependencies(services, launcherConfiguration);
            services.AddSingleton<IConnectorEventHandler>(events);
            return services.BuildServiceProvider();
        }

        public static IConnectionSettings Connection(string target, params (string Key, string Value)[] parameters)
        {
            var dictionary = new Dictionary<string, string>();
            foreach (var (key, value) in parameters)
            {
                dictionary[key] = value;
            }

            return new ConnectionSettings(dictionary, target);
        }

        public static ICredentials Account(string password = "Passw0rd", string username = "user1") =>
            new Credentials(username, password, "lab", "user1@lab", new List<AccountCustomField>());

        private class TestLinuxRunner : LinuxLauncherRunner
        {
            public void AddDependencies(IServiceCollection services, LauncherConfiguration configuration) => AddDependenciesInternal(services, configuration);
        }
    }
}
