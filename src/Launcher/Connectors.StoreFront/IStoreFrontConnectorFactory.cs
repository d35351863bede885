/*
 * Marker interface adding no members to ITypedConnectorFactory; it gives the StoreFront factory
 * its own type.
 */
using Connectors.Contracts.Connector;

namespace Connectors.StoreFront
{
    public interface IStoreFrontConnectorFactory : ITypedConnectorFactory
    {
    }
}
