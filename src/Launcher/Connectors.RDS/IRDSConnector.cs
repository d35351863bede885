/*
 * Marker interface adding no members to IConnector; it gives the RDS connector its own type.
 */
using Connectors.Contracts.Connector;

namespace Connectors.RDS
{
    public interface IRDSConnector : IConnector
    {
    }
}
