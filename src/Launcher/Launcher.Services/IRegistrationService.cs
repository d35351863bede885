/*
 * Contract for registering the launcher with the service asynchronously.
 */
using System.Threading.Tasks;

namespace Launcher.Services
{
    public interface IRegistrationService
    {
        Task RegisterLauncher();
    }
}
