/*
 * Contract for reporting the launcher's bootstrap step and the start, state changes and end of
 * each user session.
 */
using System;

namespace Launcher.Services.ActivityViewModel
{
    public interface IActivityViewModel
    {
        string BootstrapStep { get; set; }
        void AddUserSession(ActiveUserSession userSession);
        void UpdateUserSessionState(Guid userSessionId, string state);
        void UserSessionEnded(Guid userSessionId);
    }
}
