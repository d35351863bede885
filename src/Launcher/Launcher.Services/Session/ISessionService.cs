/*
 * Contract for fetching a user session's settings by its id, as a task.
 */
using System;
using System.Threading.Tasks;

namespace Launcher.Services.Session
{
    public interface ISessionService
    {
        Task<ISessionSettings> GetSessionSettings(Guid userSessionId);
    }
}
