/*
 * Creates a new StoreFrontConnector for each session. It holds the shared dependencies received
 * once at construction and adds the per-session id, connection settings and credentials on each
 * Create. The null checks here ensure Create never passes a null shared dependency, but the
 * per-call arguments are not checked in this class. Every connector it creates receives the same
 * API, process helper, error handler, parser and platform helper instances, so any state those
 * objects keep is shared across sessions.
 */
using System;
using Microsoft.Extensions.Logging;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.StoreFront.Helpers;
using Connectors.StoreFront.Helpers.Settings;
using StoreFrontApiInterfaces = Connectors.StoreFront.Helpers.StoreFrontApi.Interfaces;
using Connectors.StoreFront.Helpers.PlatformSpecific;

namespace Connectors.StoreFront
{
    public class StoreFrontConnectorFactory : IStoreFrontConnectorFactory
    {
        private readonly IConnectorEventHandler _connectorEventHandler;
        private readonly IConnectorFocusService _connectorFocusService;
        /// <summary>
        /// A logger typed for StoreFrontConnector, because each created connector gets this exact
        /// instance.
        /// </summary>
        private readonly ILogger<StoreFrontConnector> _logger;
        private readonly ConnectorSettings _connectorSettings;
        private readonly StoreFrontApiInterfaces.IStoreFrontApi _storeFrontApi;
        private readonly IProcessHelper _processHelper;
        private readonly IErrorHandler _errorHandler;
        private readonly ISettingsParser<StoreFrontSettings> _settingsParser;
        private readonly IPlatformStoreFrontHelper _platformStoreFrontHelper;

        public StoreFrontConnectorFactory(ILogger<StoreFrontConnector> logger,
                                          IConnectorEventHandler connectorEventHandler,
                                          IConnectorFocusService connectorFocusService,
                                          ConnectorSettings connectorSettings,
                                          StoreFrontApiInterfaces.IStoreFrontApi storeFrontApi,
                                          IProcessHelper processHelper,
                                          IErrorHandler errorHandler,
                                          ISettingsParser<StoreFrontSettings> settingsParser,
                                          IPlatformStoreFrontHelper platformStoreFrontHelper)
        {
            _connectorEventHandler = connectorEventHandler ?? throw new ArgumentNullException(nameof(connectorEventHandler));
            _connectorFocusService = connectorFocusService ?? throw new ArgumentNullException(nameof(connectorFocusService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _connectorSettings = connectorSettings ?? throw new ArgumentNullException(nameof(connectorSettings));
            _storeFrontApi = storeFrontApi ?? throw new ArgumentNullException(nameof(storeFrontApi));
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
            _errorHandler = errorHandler ?? throw new ArgumentNullException(nameof(errorHandler));
            _settingsParser = settingsParser ?? throw new ArgumentNullException(nameof(settingsParser));
            _platformStoreFrontHelper = platformStoreFrontHelper ?? throw new ArgumentNullException(nameof(platformStoreFrontHelper));
        }

        /// <summary>
        /// Each call builds a fresh connector, so its _instanceLifeTimeStart is the time of this
        /// call. The shared _storeFrontApi then receives Initialize(settings) again for each
        /// connector that initializes.
        /// </summary>
        public IConnector Create(Guid userSessionId, IConnectionSettings settings, ICredentials credentials)
        {
            return new StoreFrontConnector(userSessionId,
                                           _connectorEventHandler,
                                           _connectorFocusService,
                                           _connectorSettings,
                                           settings,
                                           credentials,
                                           _logger,
                                           _storeFrontApi,
                                           _processHelper,
                                           _errorHandler,
                                           _settingsParser,
                                           _platformStoreFrontHelper);
        }
    }
}
