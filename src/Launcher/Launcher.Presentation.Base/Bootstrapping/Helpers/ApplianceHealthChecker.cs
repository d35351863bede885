/*
 * Calls the appliance's health endpoint through the service client and answers true only for a
 * success status.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using MideZa.HttpClients;
using Microsoft.Extensions.Logging;

namespace Launcher.Presentation.Base.Bootstrapping.Helpers
{
    public class ApplianceHealthChecker : IApplianceHealthChecker
    {
        private readonly ServiceClient _serviceClient;
        private readonly ILogger<ApplianceHealthChecker> _logger;

        public ApplianceHealthChecker(ServiceClient serviceClient, ILogger<ApplianceHealthChecker> logger)
        {
            _serviceClient = serviceClient ?? throw new ArgumentNullException(nameof(serviceClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<bool> CheckApplianceHealth()
        {
            try
            {
                // Request failures and cancellations, timeouts among them, are logged as warnings
                // and give false. Any other exception reaches the caller.
                return (await _serviceClient.SendAsync(HttpMethod.Get, "health")).IsSuccessStatusCode;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                _logger.LogWarning(ex.Message);
                return false;
            }
        }
    }
}
