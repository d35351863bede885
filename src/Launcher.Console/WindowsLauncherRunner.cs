/*
 * Windows flavour of the console runner. It adds ICryptProtect, the user32-based window helpers
 * for the Citrix and Remote Desktop clients, and Windows versions of the focus, StoreFront,
 * NetScaler and RDS services, all as singletons.
 */
using System.Runtime.InteropServices;
using Connectors.Contracts.Connector;
using Connectors.Helpers;
using Connectors.NetScaler.Helpers.PlatformSpecific;
using Connectors.RDS;
using Connectors.RDS.Windows;
using Connectors.StoreFront.Helpers.PlatformSpecific;
using Connectors.Win32Helpers;
using Launcher.Presentation.Base.Configuration;
using Launcher.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Console
{
    public class WindowsLauncherRunner : ConsoleLauncherRunner
    {
        protected override OSPlatform RunnerOperatingSystem => OSPlatform.Windows;

        protected override void AddDependenciesInternal(IServiceCollection services, LauncherConfiguration configuration)
        {
            services.AddSingleton<ICryptProtect, CryptProtect>();
            // Both window helpers find a session's window by the session id in its title, through
            // Win32WindowHelper.
            services.AddSingleton<IReceiverWindowHelper, ReceiverWindowHelper>();
            services.AddSingleton<IRDPWindowHelper, RDPWindowHelper>();
            services.AddSingleton<IConnectorFocusService, WindowsConnectorFocusService>();
            services.AddSingleton<IPlatformStoreFrontHelper, WindowsStoreFrontHelper>();
            services.AddSingleton<IPlatformNetscalerHelper, WindowsNetscalerHelper>();
            services.AddSingleton<IRDSConnectorFactory, RDSWindowsConnectorFactory>();
        }
    }
}
