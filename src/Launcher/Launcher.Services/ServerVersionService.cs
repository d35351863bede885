/*
 * Asks the service for its version and, optionally, a server address. It stores the version in the
 * injected LauncherServerVersion and may replace ServerUrl on the injected settings object. It
 * then logs both.
 */
using System;
using System.Threading.Tasks;
using Launcher.Resources;
using Launcher.Settings;
using Microsoft.Extensions.Logging;
using MideZa.HttpClients;

namespace Launcher.Services
{
    public class ServerVersionService : IServerVersionService
    {
        private readonly ServiceClient _serviceClient;
        private readonly LauncherServerVersion _serverVersion;
        private readonly LauncherConfigurationSettings _settings;
        private readonly ILogger<ServerVersionService> _logger;

        public ServerVersionService(ServiceClient serviceClient, LauncherServerVersion serverVersion, LauncherConfigurationSettings settings,
            ILogger<ServerVersionService> logger)
        {
            _serviceClient = serviceClient ?? throw new ArgumentNullException(nameof(serviceClient));
            _serverVersion = serverVersion ?? throw new ArgumentNullException(nameof(serverVersion));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task UpdateServerUrlAndVersion()
        {
            var response = await _serviceClient.GetAsync<VersionResponse>("version");
            // The version is stored as sent, even when it is null or empty.
            _serverVersion.Value = response.Version;
            // A missing, empty or whitespace ServerUrl keeps the configured address. Any other
            // text must be an absolute URI, or new Uri throws UriFormatException.
            if (!string.IsNullOrWhiteSpace(response.ServerUrl))
            {
                _settings.ServerUrl = new Uri(response.ServerUrl);
            }

            // Logs the address in force after the update, which is the old one when the response
            // sent none.
            _logger.LogInformation(TextResources.Launcher.ServerVersion(response.Version, _settings.ServerUrl));
        }

        public class VersionResponse
        {
            public string Version { get; set; }
            public string ServerUrl { get; set; }
        }
    }
}
