/*
 * Picks and builds the connector for a user session from the connector type string in its session
 * settings. The five typed factories are injected and null-checked, then gathered into a lookup
 * keyed by type name. Create looks the name up and passes the session id, connection settings and
 * credentials to the matching factory. An unknown type yields null rather than an exception, so
 * callers must check the result.
 */
using System;
using System.Collections.Generic;
using Connectors.Contracts.Connector;
using Connectors.Custom;
using Connectors.Horizon;
using Connectors.NetScaler;
using Connectors.RDS;
using Connectors.StoreFront;
using Launcher.Services.Session;

namespace Launcher.Handlers
{
    public class ConnectorFactory : IConnectorFactory
    {
        #region Private Fields

        /// <summary>
        /// Built once in the constructor. Keys are compared with the default case-sensitive string
        /// comparer.
        /// </summary>
        private readonly IReadOnlyDictionary<string, ITypedConnectorFactory> _connectorFactories;
        private readonly ICustomConnectorFactory _customConnectorFactory;
        private readonly IHorizonConnectorFactory _horizonConnectorFactory;
        private readonly IStoreFrontConnectorFactory _storeFrontConnectorFactory;
        private readonly INetScalerConnectorFactory _netScalerConnectorFactory;
        private readonly IRDSConnectorFactory _rdsConnectorFactory;

        #endregion

        #region Constructor

        public ConnectorFactory(
            ICustomConnectorFactory customConnectorFactory,
            IHorizonConnectorFactory horizonConnectorFactory,
            IStoreFrontConnectorFactory storeFrontConnectorFactory,
            INetScalerConnectorFactory netScalerConnectorFactory,
            IRDSConnectorFactory rdsConnectorFactory)
        {
            this._customConnectorFactory = customConnectorFactory ??
                                          throw new ArgumentNullException(nameof(customConnectorFactory));
            this._horizonConnectorFactory = horizonConnectorFactory ??
                                           throw new ArgumentNullException(nameof(horizonConnectorFactory));
            this._storeFrontConnectorFactory = storeFrontConnectorFactory ??
                                              throw new ArgumentNullException(nameof(storeFrontConnectorFactory));
            this._netScalerConnectorFactory = netScalerConnectorFactory ??
                                             throw new ArgumentNullException(nameof(netScalerConnectorFactory));
            this._rdsConnectorFactory =
                rdsConnectorFactory ?? throw new ArgumentNullException(nameof(rdsConnectorFactory));

            // Must run after the field assignments above, because the dictionary captures the
            // field values at this point.
            this._connectorFactories = this.CreateConnectorFactoriesDictionary();
        }

        #endregion

        #region Public Methods

        public IConnector Create(Guid userSessionId, ISessionSettings sessionSettings)
        {
            // When no factory matches, the null-conditional skips Create and the method returns
            // null. For example, a type of "RDS" finds no entry because every key is lower-case.
            return this.GetConnectorFactory(sessionSettings.ConnectorType)?.Create(userSessionId,
                sessionSettings.ConnectionSettings, sessionSettings.Credentials);
        }

        #endregion

        #region Private Methods

        private ITypedConnectorFactory GetConnectorFactory(string connectorType)
        {
            // The returned bool is ignored. On a miss the out variable is left at its default,
            // which is null for this interface type.
            this._connectorFactories.TryGetValue(connectorType, out var connectorFactory);

            return connectorFactory;
        }

        private Dictionary<string, ITypedConnectorFactory> CreateConnectorFactoriesDictionary()
        {
            // "rdp" and "rds" both map to the same RDS factory, so either name produces the same
            // kind of connector.
            return new Dictionary<string, ITypedConnectorFactory>
            {
                { "rdp", this._rdsConnectorFactory },
                { "rds", this._rdsConnectorFactory },
                { "custom", this._customConnectorFactory },
                { "horizon", this._horizonConnectorFactory },
                { "storefront", this._storeFrontConnectorFactory },
                { "netscaler", this._netScalerConnectorFactory }
            };
        }

        #endregion
    }
}
