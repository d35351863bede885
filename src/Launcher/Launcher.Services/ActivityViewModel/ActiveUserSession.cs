/*
 * Immutable record of one started user session: its id, environment, account and start time, set
 * once by the constructor and read-only after that.
 */
using System;

namespace Launcher.Services.ActivityViewModel
{
    public class ActiveUserSession
    {
        public Guid UserSessionId { get; }
        public string Environment { get; }
        public string Account { get; }
        public DateTime StartTime { get; }

        public ActiveUserSession(Guid userSessionId, string environment, string account, DateTime startTime)
        {
            UserSessionId = userSessionId;
            Environment = environment;
            Account = account;
            StartTime = startTime;
        }
    }
}
