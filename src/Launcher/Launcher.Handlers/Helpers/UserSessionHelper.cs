/*
 * Ties a user session's lifecycle to the load balancer and the server. On receipt, the session is
 * registered with the load balancer and a SessionReceived event is recorded, with any error only
 * logged. On end, the session is removed from the load balancer. A session counts as ended when
 * the server has no record of it or reports it as final.
 */
using System;
using System.Threading.Tasks;
using LoginPi.LoginEnterprise.Client;
using LoginPi.LoginEnterprise.Contracts.Runtime;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using Microsoft.Extensions.Logging;
using Launcher.Services.LoadBalancing;

namespace Launcher.Handlers.Helpers
{
    public class UserSessionHelper : IUserSessionHelper
    {
        #region Private Fields
            
        private readonly IUserSessionEventsHelper _userSessionEventsHelper;
        private readonly ILoadBalancerService _loadBalancerService;
        private readonly IUserSessionsClient _userSessionsClient;
        private readonly ILogger<UserSessionHelper> _logger;
        
        #endregion
        
        #region Constructor
        
        public UserSessionHelper(IUserSessionEventsHelper userSessionEventsHelper, ILoadBalancerService loadBalancerService, IUserSessionsClient userSessionsClient ,ILogger<UserSessionHelper>  logger)
        {
            this._userSessionEventsHelper = userSessionEventsHelper ?? throw new ArgumentNullException(nameof(userSessionEventsHelper));
            this._loadBalancerService = loadBalancerService ?? throw new ArgumentNullException(nameof(loadBalancerService));
            this._userSessionsClient = userSessionsClient ?? throw new ArgumentNullException(nameof(userSessionsClient));
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }
        
        #endregion
        
        #region Public Methods

        public async Task OnUserSessionReceived(Guid userSessionId)
        {
            try
            {
                // Registered first, so if this throws, the SessionReceived event is not sent.
                await this._loadBalancerService.AddUserSession(userSessionId);
                await this._userSessionEventsHelper.CreateUserSessionEvent(userSessionId,
                    UserSessionEvents.SessionReceived);
            }
            catch (Exception e)
            {
                // The exception is swallowed, so the caller carries on as if the session had been
                // received.
                this._logger.LogWarning(e, $"Error while handling user session: {e.Message}");
            }
        }

        /// <summary>
        /// Errors here are not caught and reach the caller.
        /// </summary>
        public async Task OnUserSessionEnded(Guid userSessionId)
        {
            await this._loadBalancerService.RemoveUserSession(userSessionId);
        }

        public async Task<bool> IsUserSessionEnded(Guid userSessionId)
        {
            var userSession = await this._userSessionsClient.GetUserSessionByIdAsync(userSessionId);
            // A session the server no longer returns is treated as ended.
            return userSession == null ||
                   userSession.IsFinal();
        }

        #endregion
    }
}
