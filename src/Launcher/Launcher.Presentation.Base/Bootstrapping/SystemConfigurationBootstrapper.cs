/*
 * Wraps the server URL and version update as a bootstrap step run after authentication and before
 * registration; Bootstrap awaits UpdateServerUrlAndVersion and lets any exception propagate to
 * LauncherBootstrapper's retry loop.
 */
using System;
using System.Threading.Tasks;
using Launcher.Services;
using MideZa.Core.Bootstrapping;

namespace Launcher.Presentation.Base.Bootstrapping
{
    public class SystemConfigurationBootstrapper : ISystemConfigurationBootstrapper
    {
        private readonly IServerVersionService _serverVersionService;

        public SystemConfigurationBootstrapper(IServerVersionService serverVersionService)
        {
            _serverVersionService = serverVersionService ?? throw new ArgumentNullException(nameof(serverVersionService));
        }

        public async Task Bootstrap()
        {
            await _serverVersionService.UpdateServerUrlAndVersion();
        }
    }
}
