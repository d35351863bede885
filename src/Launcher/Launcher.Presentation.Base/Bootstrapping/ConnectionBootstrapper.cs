/*
 * Starts the launcher's connection and then its user session queue, as one bootstrap step that
 * LauncherBootstrapper runs after registration.
 */
using System;
using System.Threading.Tasks;
using Launcher.HubConnections;
using Launcher.Services;
using MideZa.Core.Bootstrapping;

namespace Launcher.Presentation.Base.Bootstrapping
{
    public class ConnectionBootstrapper : IConnectionBootstrapper
    {
        private readonly IConnectionService _connectionService;
        private readonly IUserSessionQueue _userSessionQueue;

        public ConnectionBootstrapper(IConnectionService connectionService, IUserSessionQueue userSessionQueue)
        {
            _connectionService = connectionService ?? throw new ArgumentNullException(nameof(connectionService));
            _userSessionQueue = userSessionQueue ?? throw new ArgumentNullException(nameof(userSessionQueue));
        }

        public async Task Bootstrap()
        {
            // The queue starts only after the connection task completes; if StartConnection
            // throws, Start is never called and the exception reaches LauncherBootstrapper, which
            // retries the whole sequence.
            await _connectionService.StartConnection();

            _userSessionQueue.Start();
        }
    }
}
