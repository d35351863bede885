/*
 * Marks launcher shutdown once by completing a task and, when asked, reboots the machine with the
 * platform's shutdown command.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Launcher.Services.Shutdown
{
    public class ShutdownService : IShutdownService
    {
        /// <summary>
        /// Continuations on WhenShuttingDown run asynchronously, so awaiting code does not run
        /// inline inside the Shutdown call that completes the task.
        /// </summary>
        private readonly TaskCompletionSource<bool> _shuttingDown = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public static ShutdownService Instance { get; } = new ShutdownService();

        public bool RestartMachineOnError { get; set; }

        public bool IsShuttingDown => _shuttingDown.Task.IsCompleted;

        public Task WhenShuttingDown => _shuttingDown.Task;

        /// <summary>Shuts the launcher down on an error: the machine restarts too when <see cref="RestartMachineOnError"/> is set.</summary>
        public void Shutdown() => Shutdown(RestartMachineOnError);

        public void Shutdown(bool restartMachine)
        {
            // TrySetResult succeeds only on the first call, so later calls never restart the
            // machine, even when restartMachine is true.
            if (!_shuttingDown.TrySetResult(true) || !restartMachine)
            {
                return;
            }

            Process.Start(RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? new ProcessStartInfo("shutdown", "/r /t 0")
                : new ProcessStartInfo("shutdown", "-r now"));
        }
    }
}
