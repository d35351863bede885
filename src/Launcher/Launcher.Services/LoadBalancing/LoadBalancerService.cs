/*
 * Adding and removing sessions both go through Update, which handles one change at a time.
 * Whenever a change really alters the set of session ids, Update sends the new count with a PUT to
 * the launcher's load address.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Launcher.Settings;
using MideZa.HttpClients;

namespace Launcher.Services.LoadBalancing
{
    /// <summary>Keeps the launcher's active user sessions and reports their count to the appliance.</summary>
    public class LoadBalancerService : ILoadBalancerService
    {
        private readonly HashSet<Guid> _userSessions = new HashSet<Guid>();
        /// <summary>
        /// A SemaphoreSlim is used instead of lock because the guarded section awaits the HTTP
        /// call.
        /// </summary>
        private readonly SemaphoreSlim _sync = new SemaphoreSlim(1, 1);
        private readonly ServiceClient _serviceClient;
        private readonly LauncherConfigurationSettings _settings;

        public LoadBalancerService(ServiceClient serviceClient, LauncherConfigurationSettings settings)
        {
            _serviceClient = serviceClient ?? throw new ArgumentNullException(nameof(serviceClient));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public Task AddUserSession(Guid userSessionId) => Update(sessions => sessions.Add(userSessionId));

        public Task RemoveUserSession(Guid userSessionId) => Update(sessions => sessions.Remove(userSessionId));

        private async Task Update(Func<HashSet<Guid>, bool> change)
        {
            await _sync.WaitAsync();
            try
            {
                // HashSet Add and Remove return false for a duplicate or unknown id, so calling
                // AddUserSession twice for one session sends only one request.
                if (change(_userSessions))
                {
                    // The launcher name is escaped as one path segment, so "lab 1" becomes
                    // "lab%201". If the request throws, the set keeps the change, and the next
                    // real change reports the full count.
                    await _serviceClient.SendAndEnsureSuccessAsync(HttpMethod.Put, $"launchers/{Uri.EscapeDataString(_settings.LauncherName)}/load",
                        new { userSessions = _userSessions.Count });
                }
            }
            finally
            {
                _sync.Release();
            }
        }
    }
}
