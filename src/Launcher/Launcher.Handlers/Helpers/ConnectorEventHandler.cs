/*
 * Reacts to connection events that connectors raise for a user session. Success only logs and
 * updates the local activity view. Failure and end record a user-session event through the events
 * helper, and end first checks that the session still exists and is not final. Detecting the
 * remote session type maps it to a connection type name and stores it as a session property, where
 * a failed store is only logged.
 */
using System;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Connector;
using Launcher.Resources;
using Launcher.Services.ActivityViewModel;
using LoginPi.LoginEnterprise.Client;
using LoginPi.LoginEnterprise.Contracts.Runtime;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using Microsoft.Extensions.Logging;

namespace Launcher.Handlers.Helpers
{
    public class ConnectorEventHandler : IConnectorEventHandler
    {
        #region Private Fields

        private readonly ILogger _logger;
        private readonly IUserSessionEventsHelper _userSessionEventsHelper;
        private readonly IUserSessionsClient _userSessionsClient;
        private readonly IActivityViewModel _activityViewModel;
        
        #endregion
        
        #region Constructor
        
        public ConnectorEventHandler(IUserSessionEventsHelper userSessionEventsHelper, IUserSessionsClient userSessionsClient,ILogger<ConnectorEventHandler> logger, IActivityViewModel activityViewModel)
        {
            this._userSessionEventsHelper = userSessionEventsHelper ?? throw new ArgumentNullException(nameof(userSessionEventsHelper));
            this._userSessionsClient = userSessionsClient ?? throw new ArgumentNullException(nameof(userSessionsClient));
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._activityViewModel = activityViewModel ?? throw new ArgumentNullException(nameof(activityViewModel));
        }
        
        #endregion
        
        #region IConnectorEventHandler Implementation
        
        /// <summary>
        /// The view is given the plain text "ConnectionSuccessful". No user-session event is sent
        /// to the server for a success.
        /// </summary>
        public async Task HandleConnectionSucceeded(ConnectionEventArgs e)
        {
            await this.LogEventMessage(e.UserSessionId, "ConnectionSuccessful");
            this._activityViewModel.UpdateUserSessionState(e.UserSessionId, "ConnectionSuccessful");
        }
        
        /// <summary>
        /// Manages the exceptions of the connector - sends proper events if it's necessary.
        /// </summary>
        /// <param name="e">The event's arguments send by the connector.</param>
        public async Task HandleConnectionFailed(ConnectionEventArgs e)
        {
            // If the helper throws, the log line below is skipped and the exception reaches the
            // caller.
            await this._userSessionEventsHelper.CreateUserSessionEvent(e.UserSessionId, UserSessionEvents.ConnectionFailed, e.ExtraInformation);            
            await this.LogEventMessage(e.UserSessionId, UserSessionEvents.ConnectionFailed.ToString());            
        }
        
        public async Task HandleConnectionEnded(ConnectionEventArgs e)
        {
            // Reads the session back from the server to decide whether an end event still applies.
            var userSession = await this._userSessionsClient.GetUserSessionByIdAsync(e.UserSessionId);

            // A session the server does not return gets no event and no log line.
            if (userSession == null)
            {
                return;
            }
            
            // Sessions already in a final state are left alone, so an end reported after
            // completion records nothing.
            if (!userSession.IsFinal())
            {
                await this._userSessionEventsHelper.CreateUserSessionEvent(e.UserSessionId, UserSessionEvents.ConnectionEnded,
                    e.ExtraInformation);
                await this.LogEventMessage(e.UserSessionId, UserSessionEvents.ConnectionEnded.ToString());
            }
        }
        
        public async Task HandleRemoteSessionTypeDetected(ConnectionEventArgs e)
        {
            string type;
            // Only two session types are mapped. Any other value throws before anything is sent to
            // the server.
            switch (e.RemoteSessionType)
            {
                case RemoteSessionTypes.DesktopSession:
                    type = RemoteConnectionTypes.CitrixDesktopSession;
                    break;
                case RemoteSessionTypes.CitrixPublishedApp:
                    type = RemoteConnectionTypes.CitrixPublishedApp;
                    break;
                default:
                    throw new InvalidOperationException($"Unsupported type: {e.RemoteSessionType}");
            }

            var propertyList = new[] { new Property
            {
                PropertyId = "RemoteSessionType",
                Value = type
            } };
            // A failure to store the property is logged as a warning and not rethrown. Once the
            // type is mapped, this method does not fail the caller on a store error.
            try
            {
                await this._userSessionsClient.AddPropertiesAsync(e.UserSessionId, propertyList);
            }
            catch (Exception ce)
            {
                this._logger.LogWarning(TextResources.Launcher.ErrorWhenCreatingSessionProperty(ce.Message));
            }
        }
        
        #endregion

        #region Private Methods
        
        /// <summary>
        /// Writes one information line with the local time, the session id and the event name.
        /// Nothing inside is awaited.
        /// </summary>
        private async Task LogEventMessage(Guid userSessionId, string eventType)
        {
            var eventReceivedString = TextResources.Launcher.ConnectionEventReceived();
            // The "T" format writes the local time in the current culture's long time pattern.
            var logMsg = $"[Handler @{DateTime.Now:T}]: UserSession {userSessionId} {eventReceivedString}, Event Type {eventType}. ";
            this._logger.LogInformation(logMsg);            
        }

        #endregion
    }
}
