/*
 * Builds NetScaler connectors. Services shared by every connection are held once, and Create
 * combines them with the per-session ID, connection settings and credentials. Each call returns a
 * new connector.
 */
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.NetScaler.Helpers;
using Connectors.NetScaler.Helpers.PlatformSpecific;
using Microsoft.Extensions.Logging;
using System;

namespace Connectors.NetScaler {
    /// <summary>
    /// Factory for <see cref="NetScalerConnector"/>.
    /// </summary>
    public class NetScalerConnectorFactory : INetScalerConnectorFactory {
        /// <summary>
        /// These dependencies are checked for null once, when the factory is constructed, so a
        /// missing service fails here rather than on the first Create.
        /// </summary>
        private readonly IConnectorEventHandler _connectorEventHandler;
        private readonly IConnectorFocusService _connectorFocusService;
        private readonly ILogger<NetScalerConnector> _logger;
        /// <summary>
        /// The same connector settings instance is given to every connector, unlike the connection
        /// settings, which come with each Create call.
        /// </summary>
        private readonly ConnectorSettings _connectorSettings;
        private readonly IBrowserEmulatorFactory _browserEmulatorFactory;
        private readonly IFileHelper _fileHelper;
        private readonly IProcessHelper _processHelper;
        private readonly IPlatformNetscalerHelper _platformNetscalerHelper;

        public NetScalerConnectorFactory(IConnectorEventHandler connectorEventHandler, IConnectorFocusService connectorFocusService, ILogger<NetScalerConnector> logger, ConnectorSettings connectorSettings, IBrowserEmulatorFactory browserEmulatorFactory, IFileHelper fileHelper, IProcessHelper processHelper, IPlatformNetscalerHelper platformNetscalerHelper) {
            _connectorEventHandler = connectorEventHandler ?? throw new ArgumentNullException(nameof(connectorEventHandler));
            _connectorFocusService = connectorFocusService ?? throw new ArgumentNullException(nameof(connectorFocusService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _connectorSettings = connectorSettings ?? throw new ArgumentNullException(nameof(connectorSettings));
            _browserEmulatorFactory = browserEmulatorFactory ?? throw new ArgumentNullException(nameof(browserEmulatorFactory));
            _fileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
            _platformNetscalerHelper = platformNetscalerHelper ?? throw new ArgumentNullException(nameof(platformNetscalerHelper));
        }

        /// <summary>
        /// Creates a new instance on every call with nothing cached, so two calls with the same
        /// session ID give separate connectors that share the factory's services.
        /// </summary>
        public IConnector Create(Guid userSessionId, IConnectionSettings settings, ICredentials credentials) {
            return new NetScalerConnector(userSessionId, _connectorEventHandler, _connectorFocusService, _connectorSettings, settings, credentials, _logger, _browserEmulatorFactory, _fileHelper, _processHelper, _platformNetscalerHelper);
        }
    }
}
