/*
 * Runs the shared launcher start-up: check the operating system, parse configuration, build the
 * service provider, run the bootstrap chain, then hand over to the subclass's RunInternal.
 * Subclasses supply the platform, the console-logger choice, extra registrations and the main run
 * logic. ParseConfiguration must run before CreateServiceProvider, because the latter reads the
 * _configuration field the former sets.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Launcher.DI.Setup;
using Launcher.Presentation.Base.Configuration;
using Launcher.Presentation.Base.DI;
using Launcher.Settings;
using MideZa.Core.Bootstrapping;
using MideZa.Core.Extensions.Configuration;
using MideZa.Core.Logging.Configuration;
using MideZa.Core.Logging.Configuration.Model;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Events;
using Serilog.Extensions.Logging;

namespace Launcher.Presentation.Base.Runner
{
    public abstract class LauncherRunnerBase
    {
        /// <summary>
        /// Set by ParseConfiguration and then read by CreateServiceProvider and ConfigureLogging;
        /// it stays null until parsing runs.
        /// </summary>
        protected IConfiguration _configuration;

        public async Task Run(Action<Exception> exceptionHandler)
        {
            // On a mismatched platform the process exits with code -1, so nothing below runs.
            if (!RuntimeInformation.IsOSPlatform(RunnerOperatingSystem))
            {
                Console.WriteLine($"This version of Launcher only supports {RunnerOperatingSystem} operating system. Please use different version");
                Exit(-1);
            }

            // Exceptions from any stage, including the bootstrap chain and RunInternal, go to
            // exceptionHandler instead of propagating.
            try
            {
                LauncherConfiguration launcherConfiguration = ParseConfiguration();

                IServiceProvider services = CreateServiceProvider(launcherConfiguration);

                UpdateDependenciesForExternals(services);

                await services.GetRequiredService<IAsyncBootstrapper>().Bootstrap();

                await RunInternal(services);
            }
            catch (Exception ex)
            {
                exceptionHandler.Invoke(ex);
            }
        }

        /// <summary>
        /// Empty by default; subclasses can override it to use the built provider before
        /// bootstrapping starts.
        /// </summary>
        protected virtual void UpdateDependenciesForExternals(IServiceProvider services) { }

        protected virtual LauncherConfiguration ParseConfiguration()
        {
            string appPath = GetLauncherApplicationPath();
            // appsettings.json is read from the assembly's directory, not the working directory,
            // and is required; environment variables are added later, so they override JSON values
            // with the same key.
            IConfigurationRoot configurationRoot = new ConfigurationBuilder()
                                                   .SetBasePath(appPath)
                                                   .AddJsonFile("appsettings.json")
                                                   .AddEnvironmentVariables()
                                                   .Build();

            _configuration = configurationRoot;

            string urlServer = _configuration["ServerUrl"];

            // Replace is called with the ServerUrl value before any settings are extracted, so
            // whatever it rewrites is visible to GetLauncherConfiguration.
            _configuration.Replace("{ServerUrl}", urlServer);

            return _configuration.GetLauncherConfiguration();
        }
        
        /// <summary>
        /// Runs after all base registrations, so under standard DI rules a subclass registration of
        /// the same service type wins for single-service resolution.
        /// </summary>
        protected abstract void AddDependenciesInternal(IServiceCollection services, LauncherConfiguration configuration);
        
        private IServiceProvider CreateServiceProvider(LauncherConfiguration configuration)
        {
            ServiceCollection services = new ServiceCollection();

            this.ConfigureLogging(_configuration, services);

            services
                .AddAllDependencies(_configuration)
                .AddConfigurationDependencies(configuration)
                .AddSingleton(_configuration);

            this.AddDependenciesInternal(services, configuration);

            return services.BuildServiceProvider();
        }

        protected virtual void ConfigureLogging(IConfiguration configuration, ServiceCollection serviceCollection)
        {
            // The registered instance's Value is passed to the logger as it stands when the logger
            // is created.
            LauncherServerVersion launcherServerVersion = new LauncherServerVersion();
            serviceCollection.AddSingleton(launcherServerVersion);

            // One log file per start in a temp subfolder, named from local time as yyyyMMdd
            // HHmmss.
            string logFileName = Path.Combine(Path.GetTempPath(), "SeldaFen", "Logs",
                                              $"Launcher{DateTime.Now:yyyyMMdd HHmmss}.txt");

            serviceCollection.AddLogging(logging =>
            {
                logging.ClearProviders();

                // Falls back to Information when the key is missing.
                LogEventLevel minimumLogType = configuration.GetValue("Serilog:MinimumLevel:Default", LogEventLevel.Information);

                Serilog.Core.Logger logger = new LoggerConfiguration()
                                             .ConfigureLogging(options =>
                                             {
                                                 options.ComponentNamespace = Assembly.GetExecutingAssembly().GetName().Name;
                                                 options.MinimumLogLevel = minimumLogType;
                                                 options.LogType = LogType.File;
                                                 // Console output is limited to Warning and above
                                                 // when the subclass asks for a console logger;
                                                 // otherwise null is passed.
                                                 options.ConsoleSinkMinimumLogLevel = this.HasConsoleLogger
                                                                                          ? LogEventLevel.Warning
                                                                                          : null;
                                             },
                                                                         logFilePathProvider:
                                                                         new LogFilePathProvider(logFileName),
                                                                         serverVersion: launcherServerVersion.Value
                                                                        )
                                             .CreateLogger();

                logging.AddSerilog(logger);
            });
        }

        protected abstract bool HasConsoleLogger { get; }

        protected abstract OSPlatform RunnerOperatingSystem { get; }

        private static string GetLauncherApplicationPath()
        {
            // This is the location of the assembly containing this base class, and its directory
            // is where appsettings.json is expected.
            string path = Assembly.GetExecutingAssembly().Location;

            return Path.GetDirectoryName(path);
        }

        private static void Exit(int exitCode)
        {
            Environment.Exit(exitCode);
        }

        protected abstract Task RunInternal(IServiceProvider services);
    }
}
