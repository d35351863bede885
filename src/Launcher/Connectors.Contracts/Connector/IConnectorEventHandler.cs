/*
 * Receives connector outcomes, each tagged with the user session id.
 */
using System.Threading.Tasks;

namespace Connectors.Contracts.Connector
{
    public interface IConnectorEventHandler
    {
        Task HandleConnectionSucceeded(ConnectionEventArgs e);
        Task HandleConnectionFailed(ConnectionEventArgs e);
        Task HandleConnectionEnded(ConnectionEventArgs e);
        Task HandleRemoteSessionTypeDetected(ConnectionEventArgs e);
    }
}
