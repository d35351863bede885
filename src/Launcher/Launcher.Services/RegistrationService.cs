/*
 * Announces this launcher to the service by POSTing its configured name and version to launchers,
 * then logs the same pair.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Launcher.Resources;
using Launcher.Settings;
using Microsoft.Extensions.Logging;
using MideZa.HttpClients;

namespace Launcher.Services
{
    public class RegistrationService : IRegistrationService
    {
        private readonly ServiceClient _serviceClient;
        private readonly LauncherConfigurationSettings _settings;
        private readonly ILogger<RegistrationService> _logger;

        /// <summary>
        /// All three dependencies are required, and a null one throws ArgumentNullException with
        /// its name.
        /// </summary>
        public RegistrationService(ServiceClient serviceClient, LauncherConfigurationSettings settings, ILogger<RegistrationService> logger)
        {
            _serviceClient = serviceClient ?? throw new ArgumentNullException(nameof(serviceClient));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task RegisterLauncher()
        {
            // The anonymous object gives the body its name and version members. The send is
            // awaited before the log line, so an exception from it leaves nothing logged.
            await _serviceClient.SendAndEnsureSuccessAsync(HttpMethod.Post, "launchers",
                new { name = _settings.LauncherName, version = _settings.LauncherVersion });
            _logger.LogInformation(TextResources.Launcher.LauncherRegistered(_settings.LauncherName, _settings.LauncherVersion));
        }
    }
}
