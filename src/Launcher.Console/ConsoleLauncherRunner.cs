/*
 * Console host of the launcher. RunInternal makes Ctrl+C request an orderly shutdown, then hands
 * back the shutdown service's WhenShuttingDown task as the run's task.
 */
using System;
using System.Threading.Tasks;
using Launcher.Presentation.Base.Runner;
using Launcher.Services.Shutdown;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Console
{
    /// <summary>Runs the launcher until it shuts down; Ctrl+C asks for that.</summary>
    public abstract class ConsoleLauncherRunner : LauncherRunnerBase
    {
        /// <summary>
        /// Tells the base runner that this host writes its log to the console.
        /// </summary>
        protected override bool HasConsoleLogger => true;

        protected override Task RunInternal(IServiceProvider services)
        {
            System.Console.CancelKeyPress += (_, e) =>
            {
                // Setting Cancel stops the runtime from ending the process at once, so the
                // shutdown request below can take its course.
                e.Cancel = true;
                // AddLayerDependencies registers this same static instance as IShutdownService, so
                // the task returned below sees this request.
                ShutdownService.Instance.Shutdown(false);
            };

            return services.GetRequiredService<IShutdownService>().WhenShuttingDown;
        }
    }
}
