/*
 * The lifecycle that callers drive on a connector, whatever its concrete type.
 */
using System.Threading.Tasks;

namespace Connectors.Contracts.Connector
{
    public interface IConnector
    {
        Task StopConnection();
        Task StartConnection();
        Task OnLoggingOff();
    }
}
