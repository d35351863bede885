/*
 * Fetches a user session's settings with a GET to user-sessions/{id}/settings and maps the
 * response onto the connector contract types. It builds ConnectionSettings from the parameters and
 * target and Credentials from the account. It returns a SessionSettings holding both, plus the
 * connector type and environment.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Connectors.Contracts.Settings;
using MideZa.HttpClients;

namespace Launcher.Services.Session
{
    /// <summary>A user session's settings, as the appliance serves them.</summary>
    public class SessionService : ISessionService
    {
        private readonly ServiceClient _serviceClient;

        public SessionService(ServiceClient serviceClient)
        {
            _serviceClient = serviceClient ?? throw new ArgumentNullException(nameof(serviceClient));
        }

        public async Task<ISessionSettings> GetSessionSettings(Guid userSessionId)
        {
            var response = await _serviceClient.GetAsync<SessionSettingsResponse>($"user-sessions/{userSessionId}/settings");
            // An empty response gives null rather than an exception, so callers must check the
            // result.
            if (response == null)
            {
                return null;
            }

            var account = response.Account;
            // Missing parameters become an empty dictionary, and SendConnectionEndedAfter stays
            // null when the response has none.
            var connectionSettings = new ConnectionSettings(response.Parameters ?? new Dictionary<string, string>(), response.Target)
            {
                SendConnectionEndedAfter = response.SendConnectionEndedAfter
            };
            // A missing email becomes an empty string and missing custom fields become an empty
            // list. Username, password and domain pass through as sent, null included.
            var credentials = new Credentials(account.Username, account.Password, account.Domain, account.Email ?? string.Empty,
                account.Fields ?? new List<AccountCustomField>());

            return new SessionSettings(response.ConnectorType, connectionSettings, credentials, response.Environment);
        }

        public class SessionSettingsResponse
        {
            public string ConnectorType { get; set; }
            public string Target { get; set; }
            public Dictionary<string, string> Parameters { get; set; }
            public AccountResponse Account { get; set; }
            public string Environment { get; set; }
            public int? SendConnectionEndedAfter { get; set; }
        }

        public class AccountResponse
        {
            public string Username { get; set; }
            public string Password { get; set; }
            public string Domain { get; set; }
            public string Email { get; set; }
            public List<AccountCustomField> Fields { get; set; }
        }
    }
}
