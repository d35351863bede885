/*
 * Creates a new BrowserEmulator, with its own HttpClient and cookies, for each target and
 * credentials pair. Only the logger taken at construction is shared, and it must not be null.
 */
using System;
using Connectors.Contracts.Settings;
using Microsoft.Extensions.Logging;

namespace Connectors.NetScaler.Helpers
{
    public class BrowserEmulatorFactory : IBrowserEmulatorFactory
    {
        private readonly ILogger<BrowserEmulator> _logger;

        public BrowserEmulatorFactory(ILogger<BrowserEmulator> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public IBrowserEmulator Create(string target, ICredentials credentials)
        {
            return new BrowserEmulator(target, credentials, _logger);
        }
    }
}
