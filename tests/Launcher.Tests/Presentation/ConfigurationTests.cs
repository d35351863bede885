using System.Collections.Generic;
using Launcher.Presentation.Base.Configuration;
using Microsoft.Extensions.Configuration;
using MideZa.Core.Extensions.Configuration;
using Xunit;

namespace Launcher.Tests.Presentation
{
    public class ConfigurationTests
    {
        private static LauncherConfiguration Read(Dictionary<string, string> values)
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(values).Build();
            configuration.Replace("{ServerUrl}", configuration["ServerUrl"]);
            return configuration.GetLauncherConfiguration();
        }

        [Fact]
        public void ReadsTheLaunchersSettings()
        {
            var configuration = Read(new Dictionary<string, string>
            {
                ["ServerUrl"] = "http://appliance:5100",
                ["Services:LaunchersHubUrl"] = "{ServerUrl}/hubs/launchers",
                ["ConnectorSettings:WaitTimeout"] = "60000",
                ["ConnectorSettings:CustomConnector:ConnectionEndedExitCode"] = "7",
                ["ConnectorSettings:ReceiverPath"] = "/opt/wfica",
                ["ConnectorFocus:IsEnabled"] = "true",
                ["ConnectorFocus:RotatingInterval"] = "15",
                ["Settings:LauncherName"] = "l1"
            });

            Assert.Equal("http://appliance:5100/hubs/launchers", configuration.LaunchersHubSettings.Url.ToString());
            Assert.Equal((30, 1), (configuration.LaunchersHubSettings.MaxReconnectAttempts, configuration.LaunchersHubSettings.ReconnectionDelay.Seconds));
            Assert.Equal((60000, 7, "/opt/wfica"), (configuration.ConnectorSettings.WaitTimeout, configuration.ConnectorSettings.ConnectionEndedExitCode, configuration.ConnectorSettings.ReceiverPath));
            Assert.Equal((true, 15), (configuration.ConnectorFocusSettings.IsEnabled, configuration.ConnectorFocusSettings.RotatingInterval));
            Assert.Equal(("l1", "http://appliance:5100/"), (configuration.LauncherConfigurationSettings.LauncherName, configuration.LauncherConfigurationSettings.ServerUrl.ToString()));
        }

        [Fact]
        public void TheHubUrlFallsBackToTheServerUrlAndFocusIsOffByDefault()
        {
            var configuration = Read(new Dictionary<string, string> { ["ServerUrl"] = "http://appliance:5100/" });

            Assert.Equal("http://appliance:5100/", configuration.LaunchersHubSettings.Url.ToString());
            Assert.False(configuration.ConnectorFocusSettings.IsEnabled);
        }
    }
}
