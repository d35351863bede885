/*
 * Marker interface adding no members to IConnector; it gives the NetScaler connector its own type.
 */
using Connectors.Contracts.Connector;

namespace Connectors.NetScaler
{
    public interface INetScalerConnector : IConnector
    {
    }
}
