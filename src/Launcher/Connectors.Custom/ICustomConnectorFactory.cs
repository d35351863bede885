/*
 * Has no members of its own; it gives the custom connector factory a distinct service type.
 */
using Connectors.Contracts.Connector;

namespace Connectors.Custom
{
    public interface ICustomConnectorFactory : ITypedConnectorFactory
    {
    }
}
