// Stand-in for LoginPi.LoginEnterprise.Client (the appliance's client, an outside library of the launcher),
// written from its callers and the appliance API that the README lists.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using LoginPi.LoginEnterprise.Contracts.Runtime;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using MideZa.HttpClients;

namespace LoginPi.LoginEnterprise.Client
{
    public interface IUserSessionsClient
    {
        Task<UserSession> GetUserSessionByIdAsync(Guid userSessionId);
        Task AddUserSessionEventAsync(Guid userSessionId, NewUserSessionEvent userSessionEvent);
        Task AddPropertiesAsync(Guid userSessionId, Property[] properties);
    }

    public class UserSessionsClient : IUserSessionsClient
    {
        private readonly ServiceClient _serviceClient;

        public UserSessionsClient(ServiceClient serviceClient)
        {
            _serviceClient = serviceClient ?? throw new ArgumentNullException(nameof(serviceClient));
        }

        public Task<UserSession> GetUserSessionByIdAsync(Guid userSessionId) =>
            _serviceClient.GetAsync<UserSession>($"user-sessions/{userSessionId}");

        public Task AddUserSessionEventAsync(Guid userSessionId, NewUserSessionEvent userSessionEvent) =>
            _serviceClient.SendAndEnsureSuccessAsync(HttpMethod.Post, $"user-sessions/{userSessionId}/events", userSessionEvent);

        public Task AddPropertiesAsync(Guid userSessionId, Property[] properties) =>
            _serviceClient.SendAndEnsureSuccessAsync(HttpMethod.Post, $"user-sessions/{userSessionId}/properties", properties);
    }
}

namespace LoginPi.LoginEnterprise.Client.HubClient
{
    /// <summary>What the appliance's launchers hub calls on a launcher.</summary>
    public interface ILaunchersHubClient
    {
        Task OnConnectionRequest(Guid userSessionId);
        Task OnSessionEnded(Guid userSessionId);
        Task OnRequestEnded(Guid userSessionId);
    }
}
