/*
 * Builds RDSLinuxConnector instances for user sessions. The constructor takes the services once
 * and throws ArgumentNullException for any null one. Create then combines them with the session
 * id, connection settings and credentials given on each call. Every Create returns a new
 * connector, so each session gets its own process state while sharing the same service instances.
 */
using System;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.Helpers.Window;
using Microsoft.Extensions.Logging;

namespace Connectors.RDS.Linux
{
	public class RDSLinuxConnectorFactory : IRDSConnectorFactory, ITypedConnectorFactory
	{
		private readonly IConnectorEventHandler _connectorEventHandler;
		private readonly IConnectorFocusService _connectorFocusService;
		private readonly ConnectorSettings _connectorSettings;
		private readonly ILogger<RDSConnectorBase> _logger;
		private readonly IResourceReader _resourceReader;
		private readonly IProcessHelper _processHelper;
		private readonly IFileHelper _fileHelper;
		private readonly ILinuxWindowHelper _linuxWindowHelper;

		public RDSLinuxConnectorFactory(IConnectorEventHandler connectorEventHandler, IConnectorFocusService connectorFocusService,
			ConnectorSettings connectorSettings, IResourceReader resourceReader,
			ILogger<RDSConnectorBase> logger, IProcessHelper processHelper, IFileHelper fileHelper,
			ILinuxWindowHelper linuxWindowHelper)
		{
			_connectorEventHandler = connectorEventHandler ?? throw new ArgumentNullException(nameof(connectorEventHandler));
			_connectorFocusService = connectorFocusService ?? throw new ArgumentNullException(nameof(connectorFocusService));
			_connectorSettings = connectorSettings ?? throw new ArgumentNullException(nameof(connectorSettings));
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
			_resourceReader = resourceReader ?? throw new ArgumentNullException(nameof(resourceReader));
			_processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
			_fileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));
			_linuxWindowHelper = linuxWindowHelper ?? throw new ArgumentNullException(nameof(linuxWindowHelper));
		}

		/// <summary>
		/// Settings and credentials are passed on without checks here; the logger, process helper,
		/// resource reader, file helper and window helper are the instances stored by the
		/// constructor.
		/// </summary>
		public IConnector Create(Guid userSessionId, IConnectionSettings settings, ICredentials credentials)
		{
			return new RDSLinuxConnector(userSessionId, _connectorEventHandler, _connectorFocusService, _connectorSettings,
				settings, credentials, _logger, _processHelper, _resourceReader, _fileHelper,
				_linuxWindowHelper);
		}
	}
}
