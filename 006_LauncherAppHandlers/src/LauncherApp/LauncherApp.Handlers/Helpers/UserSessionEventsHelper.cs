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
        
        public async Task CreateUserSessionEvent(Guid userSessionId, UserSessionEvents @event,
            string extraInformation)
        {
            if (!this._validStatesForEvents.ContainsKey(@event))
            {
                throw new ArgumentException(TextResources.Launcher.InvalidEvent(@event));
            }

            var eventToSend = new NewUserSessionEvent
            {
                Event = @event,
                ExtraInformation = extraInformation
            };
            
            this._activityViewModel.UpdateUserSessionState(userSessionId, @event.ToString());

            try
            {
                await this._userSessionsClient.AddUserSessionEventAsync(userSessionId, eventToSend);
            }
            catch (Exception e)
            {               
                var userSession = await this._userSessionsClient.GetUserSessionByIdAsync(userSessionId);
                
                if (this._validStatesForEvents[@event].Contains(userSession.LoginState)) //Valid state in the repository.
                {
                    throw;
                }
                
                this._logger.LogWarning(TextResources.Launcher.UserSessionEventError(e.Message));
            }
        }
    }
}
