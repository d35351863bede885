using System;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Launcher.Services.ActivityViewModel
{
    /// <summary>The launcher's activity: its bootstrap step and its user sessions' states, logged as they change.</summary>
    public class ActivityViewModel : IActivityViewModel
    {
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
            _logger.LogInformation(TextResources.Launcher.UserSessionAdded(userSession.UserSessionId, userSession.Account, userSession.Environment));
        }

        public void UpdateUserSessionState(Guid userSessionId, string state)
        {
            _logger.LogInformation(TextResources.Launcher.UserSessionState(userSessionId, state));
        }

        /// <summary>Nothing more to show: the user sessions handler has logged the end.</summary>
        public void UserSessionEnded(Guid userSessionId)
        {
        }
    }
}
