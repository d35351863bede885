using System;
using System.Collections.Concurrent;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Launcher.Services.ActivityViewModel
{
    /// <summary>The launcher's activity: its bootstrap step and its active user sessions with their states, logged as they change.</summary>
    public class ActivityViewModel : IActivityViewModel
    {
        private readonly ConcurrentDictionary<Guid, ActiveUserSession> _userSessions = new ConcurrentDictionary<Guid, ActiveUserSession>();
        private readonly ILogger<ActivityViewModel> _logger;
        private string _bootstrapStep;

        public ActivityViewModel(ILogger<ActivityViewModel> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public string BootstrapStep
        {
            get => _bootstrapStep;
            set
            {
                _bootstrapStep = value;
                _logger.LogInformation(TextResources.Launcher.BootstrapStep(value));
            }
        }

        public void AddUserSession(ActiveUserSession userSession)
        {
            _userSessions[userSession.UserSessionId] = userSession;
            _logger.LogInformation(TextResources.Launcher.UserSessionAdded(userSession.UserSessionId, userSession.Account, userSession.Environment));
        }

        public void UpdateUserSessionState(Guid userSessionId, string state)
        {
            if (_userSessions.TryGetValue(userSessionId, out var userSession))
            {
                userSession.State = state;
            }

            _logger.LogInformation(TextResources.Launcher.UserSessionState(userSessionId, state));
        }

        public void UserSessionEnded(Guid userSessionId)
        {
            _userSessions.TryRemove(userSessionId, out _);
            _logger.LogInformation(TextResources.Launcher.OnUserSessionEnded(userSessionId));
        }
    }
}
