/*
 * Hooks for a user session being received or ended, plus a check of whether a session counts as
 * ended.
 */
using System;
using System.Threading.Tasks;

namespace Launcher.Handlers.Helpers
{
    public interface IUserSessionHelper
    {
        Task OnUserSessionReceived(Guid userSessionId);
        Task OnUserSessionEnded(Guid userSessionId);
        Task<bool> IsUserSessionEnded(Guid userSessionId);
    }
}
