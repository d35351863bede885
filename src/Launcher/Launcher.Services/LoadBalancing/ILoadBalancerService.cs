/*
 * Contract for adding and removing user session ids for load balancing, each as an awaitable task.
 */
using System;
using System.Threading.Tasks;

namespace Launcher.Services.LoadBalancing
{
    public interface ILoadBalancerService
    {
        Task AddUserSession(Guid userSessionId);
        Task RemoveUserSession(Guid userSessionId);
    }
}
