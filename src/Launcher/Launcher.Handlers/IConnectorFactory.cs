/*
 * Builds a connector for a user session from its session settings.
 */
using System;
using Connectors.Contracts.Connector;
using Launcher.Services.Session;

namespace Launcher.Handlers
{
    public interface IConnectorFactory
    {
        IConnector Create(Guid userSessionId, ISessionSettings sessionSettings);
    }
}
