/*
 * Creates a connector of one concrete kind for a session from its settings and credentials.
 */
using System;
using Connectors.Contracts.Settings;

namespace Connectors.Contracts.Connector
{
    public interface ITypedConnectorFactory
    {
        IConnector Create(Guid userSessionId, IConnectionSettings settings, ICredentials credentials);
    }
}
