/*
 * Contract for refreshing the server address and version asynchronously.
 */
using System.Threading.Tasks;

namespace Launcher.Services
{
    public interface IServerVersionService
    {
        Task UpdateServerUrlAndVersion();
    }
}
