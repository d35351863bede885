/*
 * Marker interface adding no members to IConnector; it gives the StoreFront connector its own
 * type.
 */
using Connectors.Contracts.Connector;

namespace Connectors.StoreFront
{
    public interface IStoreFrontConnector : IConnector
    {
    }
}
