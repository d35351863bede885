/*
 * Builds custom connectors. The services every connector shares are taken once in the constructor.
 * Create then joins them with the per-request session id, connection settings and credentials into
 * a new CustomConnector on each call.
 */
using System;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Microsoft.Extensions.Logging;

namespace Connectors.Custom
{
    public class CustomConnectorFactory : ICustomConnectorFactory
    {
        private readonly IConnectorEventHandler _connectorEventHandler;
        private readonly IConnectorFocusService _connectorFocusService;
        private readonly ConnectorSettings _connectorSettings;
        private readonly ILogger<CustomConnector> _logger;
        private readonly IProcessHelper _processHelper;

        public CustomConnectorFactory(IConnectorEventHandler connectorEventHandler, IConnectorFocusService connectorFocusService,
            ConnectorSettings connectorSettings, ILogger<CustomConnector> logger, IProcessHelper processHelper)
        {
            // A null dependency throws here, when the factory is built, and not later inside
            // Create.
            _connectorEventHandler = connectorEventHandler ?? throw new ArgumentNullException(nameof(connectorEventHandler));
            _connectorFocusService = connectorFocusService ?? throw new ArgumentNullException(nameof(connectorFocusService));
            _connectorSettings = connectorSettings ?? throw new ArgumentNullException(nameof(connectorSettings));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
        }

        /// <summary>
        /// Each call returns a new connector; nothing is cached or checked per call, so the same
        /// session id gives two separate connectors if called twice.
        /// </summary>
        public IConnector Create(Guid userSessionId, IConnectionSettings settings, ICredentials credentials)
        {
            return new CustomConnector(userSessionId, _connectorEventHandler, _connectorFocusService, _connectorSettings, settings, credentials,
                _logger, _processHelper);
        }
    }
}
