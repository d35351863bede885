/*
 * Entry point. It picks the runner for the current OS, runs it, and turns any error the runner
 * reports into exit code 1.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Launcher.Presentation.Base.Runner;

namespace Launcher.Console
{
    public static class Program
    {
        public static async Task<int> Main()
        {
            var exitCode = 0;
            // Every OS other than Windows gets the Linux runner.
            LauncherRunnerBase runner = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? new WindowsLauncherRunner()
                : new LinuxLauncherRunner();

            // Run is given an error callback. If Run calls it, the exception goes to stderr and
            // exitCode becomes 1; otherwise exitCode stays 0.
            await runner.Run(ex =>
            {
                System.Console.Error.WriteLine(ex);
                exitCode = 1;
            });

            return exitCode;
        }
    }
}
