/*
 * Records a named event for a user session on the server, with optional extra text.
 */
using System;
using System.Threading.Tasks;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;

namespace Launcher.Handlers.Helpers
{
    public interface IUserSessionEventsHelper
    {
        Task CreateUserSessionEvent(Guid userSessionId, UserSessionEvents @event, string extraInformation = null);
    }
}
