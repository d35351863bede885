/*
 * Has no members of its own; it gives the Horizon connector factory a distinct service type.
 */
using Connectors.Contracts.Connector;

namespace Connectors.Horizon
{
    public interface IHorizonConnectorFactory : ITypedConnectorFactory
    {
    }
}
