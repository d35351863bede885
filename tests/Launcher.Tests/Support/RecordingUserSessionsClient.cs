/*
 * Implements the appliance's IUserSessionsClient for the event-handler rule tests: it answers
 * session lookups with a settable login state or nothing, and either records each event it
 * receives or refuses it with an HttpRequestException. CreateHandler wires a real
 * ConnectorEventHandler and UserSessionEventsHelper to this client, so tests change its properties
 * between handler calls and assert on Sent.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Launcher.Handlers.Helpers;
using Launcher.Services.ActivityViewModel;
using LoginPi.LoginEnterprise.Client;
using LoginPi.LoginEnterprise.Contracts.Runtime;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using Microsoft.Extensions.Logging.Abstractions;

namespace Launcher.Tests.Support
{
    /// <summary>The appliance's client (an outside library) for the rule tests: records the events sent, answers with a set login state, or not found.</summary>
    public class RecordingUserSessionsClient : IUserSessionsClient
    {
        public List<string> Sent { get; } = new List<string>();
        /// <summary>
        /// Defaults to Connecting, a state in which the handler is expected to send events.
        /// </summary>
        public LoginStates LoginState { get; set; } = LoginStates.Connecting;
        public bool RefuseEvents { get; set; }
        public bool SessionNotFound { get; set; }

        /// <summary>The launcher's connector event handler, reporting through this client.</summary>
        public ConnectorEventHandler CreateHandler()
        {
            // The same activity model goes to both the helper and the handler.
            var activity = new ActivityViewModel(NullLogger<ActivityViewModel>.Instance);
            // This client serves both as the helper's client for sending events and as the
            // handler's client for looking up sessions.
            return new ConnectorEventHandler(new UserSessionEventsHelper(this, activity, NullLogger<UserSessionEventsHelper>.Instance), this,
                NullLogger<ConnectorEventHandler>.Instance, activity);
        }

        public Task<UserSession> GetUserSessionByIdAsync(Guid userSessionId) =>
            Task.FromResult(SessionNotFound ? null : new UserSession { Id = userSessionId, LoginState = LoginState });

        public Task AddUserSessionEventAsync(Guid userSessionId, NewUserSessionEvent userSessionEvent)
        {
            if (RefuseEvents)
            {
                // Thrown directly rather than returned as a faulted task, so the caller sees it at
                // the call itself.
                throw new HttpRequestException("409");
            }

            // Event and extra information joined by a space and trimmed, so an event with no extra
            // information is recorded as just its name, e.g. "ConnectionEnded".
            Sent.Add($"{userSessionEvent.Event} {userSessionEvent.ExtraInformation}".Trim());
            return Task.CompletedTask;
        }

        /// <summary>
        /// Properties are accepted and dropped; no test here checks them.
        /// </summary>
        public Task AddPropertiesAsync(Guid userSessionId, Property[] properties) => Task.CompletedTask;
    }
}
