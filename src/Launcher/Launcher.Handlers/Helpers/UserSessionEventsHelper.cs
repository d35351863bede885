/*
 * Records user-session events on the server and mirrors each event name in the local activity
 * view. Only events listed in the table of valid login states may be sent. If sending fails, the
 * session is read back. A missing session, or one still in a state where the event is valid,
 * rethrows the error. A session that has moved past those states only logs a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Launcher.Resources;
using Launcher.Services.ActivityViewModel;
using LoginPi.LoginEnterprise.Client;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using Microsoft.Extensions.Logging;

namespace Launcher.Handlers.Helpers
{
    public class UserSessionEventsHelper : IUserSessionEventsHelper
    {
        #region Private Fields
            
        private readonly IReadOnlyDictionary<UserSessionEvents, LoginStates[]> _validStatesForEvents;
        private readonly IUserSessionsClient _userSessionsClient;
        private readonly IActivityViewModel _activityViewModel;
        private readonly ILogger _logger;
        
        #endregion
        
        public UserSessionEventsHelper(IUserSessionsClient userSessionsClient, IActivityViewModel activityViewModel, ILogger<UserSessionEventsHelper> logger)
        {
            // For each allowed event, these are the login states in which sending it is expected
            // to succeed. For example, ConnectionFailed is valid while the session is Pending or
            // Connecting.
            this._validStatesForEvents = new Dictionary<UserSessionEvents, LoginStates[]>
            {
                { UserSessionEvents.SessionReceived, new[] { LoginStates.Pending } },
                { UserSessionEvents.ConnectionFailed, new[] { LoginStates.Pending, LoginStates.Connecting } },
                { UserSessionEvents.ConnectionEnded, new[] { LoginStates.Pending, LoginStates.Connecting } }
            };
            this._userSessionsClient = userSessionsClient ?? throw new ArgumentNullException(nameof(userSessionsClient));
            this._activityViewModel = activityViewModel ?? throw new ArgumentNullException(nameof(activityViewModel));
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task CreateUserSessionEvent(Guid userSessionId, UserSessionEvents @event,
            string extraInformation)
        {
            // An event absent from the table is rejected before anything is updated or sent.
            if (!this._validStatesForEvents.ContainsKey(@event))
            {
                throw new ArgumentException(TextResources.Launcher.InvalidEvent(@event));
            }

            var eventToSend = new NewUserSessionEvent
            {
                Event = @event,
                ExtraInformation = extraInformation
            };
            
            // The view is updated before the send, so it shows the event even when the send fails
            // later.
            this._activityViewModel.UpdateUserSessionState(userSessionId, @event.ToString());

            try
            {
                await this._userSessionsClient.AddUserSessionEventAsync(userSessionId, eventToSend);
            }
            catch (Exception e)
            {               
                var userSession = await this._userSessionsClient.GetUserSessionByIdAsync(userSessionId);
                
                // Example: a ConnectionEnded send fails while the stored state is Connecting, so
                // the error is rethrown. With any state outside Pending and Connecting, only a
                // warning is logged.
                if (userSession == null || this._validStatesForEvents[@event].Contains(userSession.LoginState)) //Valid state in the repository, or none.
                {
                    throw;
                }
                
                this._logger.LogWarning(TextResources.Launcher.UserSessionEventError(e.Message));
            }
        }
    }
}
