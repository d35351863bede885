/*
 * Contract for starting shutdown once and observing it by flag or by task.
 */
using System.Threading.Tasks;

namespace Launcher.Services.Shutdown
{
    public interface IShutdownService
    {
        bool IsShuttingDown { get; }
        Task WhenShuttingDown { get; }
        void Shutdown();
    }
}
