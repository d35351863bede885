/*
 * Chooses and builds the Windows RDS connector for a session. The constructor null-checks the
 * shared services once. Create combines those services with the session's id, settings and
 * credentials. It returns RDSWindowsConnector when a "resource" parameter is present and
 * RDPWindowsConnector otherwise.
 */
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.Win32Helpers;
using Microsoft.Extensions.Logging;

namespace Connectors.RDS.Windows
{
    public class RDSWindowsConnectorFactory : IRDSConnectorFactory
    {
        /// <summary>
        /// Shared by every connector this factory creates; only _rdpWindowHelper is used just in
        /// the resource case.
        /// </summary>
        private readonly IConnectorEventHandler _connectorEventHandler;
        private readonly IConnectorFocusService _connectorFocusService;
        private readonly ConnectorSettings _connectorSettings;
        private readonly ILogger<RDSConnectorBase> _logger;
        private readonly IResourceReader _resourceReader;
        private readonly IProcessHelper _processHelper;
        private readonly IFileHelper _fileHelper;
        private readonly ICryptProtect _cryptProtect;
        private readonly IRDPWindowHelper _rdpWindowHelper;

        public RDSWindowsConnectorFactory(IConnectorEventHandler connectorEventHandler,
            IConnectorFocusService connectorFocusService,
            ConnectorSettings connectorSettings, IResourceReader resourceReader,
            ILogger<RDSConnectorBase> logger,
            IProcessHelper processHelper, IFileHelper fileHelper, ICryptProtect cryptProtect,
            IRDPWindowHelper rdpWindowHelper)
        {
            // Every service is checked here, so a missing one fails when the factory is built, not
            // at the first Create.
            _connectorEventHandler = connectorEventHandler ?? throw new System.ArgumentNullException(nameof(connectorEventHandler));
            _connectorFocusService =
                connectorFocusService ?? throw new System.ArgumentNullException(nameof(connectorFocusService));
            _connectorSettings = connectorSettings ?? throw new System.ArgumentNullException(nameof(connectorSettings));
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
            _resourceReader = resourceReader ?? throw new System.ArgumentNullException(nameof(resourceReader));
            _processHelper = processHelper ?? throw new System.ArgumentNullException(nameof(processHelper));
            _fileHelper = fileHelper ?? throw new System.ArgumentNullException(nameof(fileHelper));
            _cryptProtect = cryptProtect ?? throw new System.ArgumentNullException(nameof(cryptProtect));
            _rdpWindowHelper = rdpWindowHelper ?? throw new System.ArgumentNullException(nameof(rdpWindowHelper));
        }

        public IConnector Create(System.Guid userSessionId, IConnectionSettings settings, ICredentials credentials)
        {
            // A missing key leaves resource null, which is treated the same as an empty value.
            settings.Parameters.TryGetValue("resource", out var resource);

            // A non-empty resource, such as "Office Apps", selects the connector that gets
            // IRDPWindowHelper for closing the session window. The same parameter also adds the
            // resource section to the RDP file.
            if (!string.IsNullOrEmpty(resource))
            {
                return new RDSWindowsConnector(userSessionId, _connectorEventHandler, _connectorFocusService,
                    _connectorSettings,
                    settings, credentials, _logger, _processHelper, _resourceReader, _fileHelper, _cryptProtect,
                    _rdpWindowHelper);
            }

            // With no resource, the plain RDP connector is built; it has no window helper and ends
            // its process by killing it.
            return new RDPWindowsConnector(userSessionId, _connectorEventHandler, _connectorFocusService,
                _connectorSettings, settings, credentials, _logger, _processHelper, _resourceReader,
                _fileHelper, _cryptProtect);
        }
    }
}
