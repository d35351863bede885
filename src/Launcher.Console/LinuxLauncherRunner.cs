/*
 * Linux flavour of the console runner. It reports Linux as its platform and adds the Linux
 * versions of the OS-dependent services to the container. Each is added as a singleton, so all
 * consumers within one provider share one instance.
 */
using System.Runtime.InteropServices;
using Connectors.Contracts.Connector;
using Connectors.Helpers.Window;
using Connectors.NetScaler.Helpers.PlatformSpecific;
using Connectors.RDS;
using Connectors.RDS.Linux;
using Connectors.StoreFront.Helpers.PlatformSpecific;
using Launcher.Presentation.Base.Configuration;
using Launcher.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Console
{
    public class LinuxLauncherRunner : ConsoleLauncherRunner
    {
        protected override OSPlatform RunnerOperatingSystem => OSPlatform.Linux;

        protected override void AddDependenciesInternal(IServiceCollection services, LauncherConfiguration configuration)
        {
            // RunningInContainer is read while services are registered, so the choice of window
            // helper is fixed for the life of the provider.
            if (configuration.RuntimeSettings.RunningInContainer)
            {
                services.AddSingleton<ILinuxWindowHelper, ContainerWindowHelper>();
            }
            else
            {
                services.AddSingleton<ILinuxWindowHelper, LinuxWindowHelper>();
            }

            // These four services have matching Windows registrations in WindowsLauncherRunner;
            // only the implementation differs.
            services.AddSingleton<IConnectorFocusService, LinuxConnectorFocusService>();
            services.AddSingleton<IPlatformStoreFrontHelper, LinuxStoreFrontHelper>();
            services.AddSingleton<IPlatformNetscalerHelper, LinuxNetscalerHelper>();
            services.AddSingleton<IRDSConnectorFactory, RDSLinuxConnectorFactory>();
        }
    }
}
