/*
 * Starts the launcher's hub connection.
 */
using System.Threading.Tasks;

namespace Launcher.HubConnections
{
    public interface IConnectionService
    {
        Task StartConnection();
    }
}
