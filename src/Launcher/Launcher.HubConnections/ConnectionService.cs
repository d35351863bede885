/*
 * Opens the SignalR connection to the appliance's launchers hub. It routes the hub's three Guid
 * calls to IUserSessionsHandler and keeps the handler's LauncherHubConnectionIsValid flag in step
 * with the connection state. Automatic reconnects follow the configured attempt count and delay.
 * Once the client gives up and the connection closes, a shutdown of the launcher is requested.
 */
using System;
using System.Threading.Tasks;
using Launcher.Handlers;
using Launcher.Resources;
using Launcher.Services.Shutdown;
using Launcher.Settings;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using MideZa.HttpClients.Authentication;

namespace Launcher.HubConnections
{
    /// <summary>The launcher's connection to the appliance's launchers hub: each hub call goes to the user sessions handler.</summary>
    public class ConnectionService : IConnectionService
    {
        private readonly LaunchersHubSettings _settings;
        private readonly TokenManagerBootstrapper _tokenManager;
        private readonly IUserSessionsHandler _userSessionsHandler;
        private readonly IShutdownService _lifecycle;
        private readonly ILogger<ConnectionService> _logger;
        /// <summary>
        /// Stays null until the first StartConnection; each later call replaces it.
        /// </summary>
        private HubConnection _connection;

        public ConnectionService(LaunchersHubSettings settings, TokenManagerBootstrapper tokenManager, IUserSessionsHandler userSessionsHandler,
            IShutdownService lifecycle, ILogger<ConnectionService> logger)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _tokenManager = tokenManager ?? throw new ArgumentNullException(nameof(tokenManager));
            _userSessionsHandler = userSessionsHandler ?? throw new ArgumentNullException(nameof(userSessionsHandler));
            _lifecycle = lifecycle ?? throw new ArgumentNullException(nameof(lifecycle));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task StartConnection()
        {
            // A connection left from an earlier call is disposed before the new one is built.
            if (_connection != null)
            {
                await _connection.DisposeAsync();
            }

            // One entry per reconnect attempt, each set to the same delay. For example, 3 attempts
            // at 5 s gives [5 s, 5 s, 5 s]. Zero or a negative count gives an empty array, which
            // means no automatic reconnect.
            var delays = new TimeSpan[Math.Max(_settings.MaxReconnectAttempts, 0)];
            Array.Fill(delays, _settings.ReconnectionDelay);

            _connection = new HubConnectionBuilder()
                .WithUrl(_settings.Url, options => options.AccessTokenProvider = () => Task.FromResult(_tokenManager.AccessToken))
                .WithAutomaticReconnect(delays)
                .Build();

            // The handler names double as the hub method names, so the server must invoke methods
            // with exactly these names and a single Guid argument.
            _connection.On<Guid>(nameof(IUserSessionsHandler.OnConnectionRequest), _userSessionsHandler.OnConnectionRequest);
            _connection.On<Guid>(nameof(IUserSessionsHandler.OnSessionEnded), _userSessionsHandler.OnSessionEnded);
            _connection.On<Guid>(nameof(IUserSessionsHandler.OnRequestEnded), _userSessionsHandler.OnRequestEnded);

            _connection.Reconnecting += ex =>
            {
                // The flag is cleared while reconnecting, so the handler can tell that the hub is
                // currently unreachable.
                _userSessionsHandler.LauncherHubConnectionIsValid = false;
                _logger.LogWarning(TextResources.Launcher.HubReconnecting(ex?.Message));
                return Task.CompletedTask;
            };
            _connection.Reconnected += _ =>
            {
                _userSessionsHandler.LauncherHubConnectionIsValid = true;
                _logger.LogInformation(TextResources.Launcher.HubConnected(_settings.Url));
                return Task.CompletedTask;
            };
            _connection.Closed += ex =>
            {
                // The exception is null on a closure without error; in that case the message shows
                // nothing after the colon.
                _logger.LogError(TextResources.Launcher.HubClosed(ex?.Message));
                _lifecycle.Shutdown();
                return Task.CompletedTask;
            };

            // If StartAsync throws, the exception reaches the caller and the valid flag is not
            // set.
            await _connection.StartAsync();
            _userSessionsHandler.LauncherHubConnectionIsValid = true;
            _logger.LogInformation(TextResources.Launcher.HubConnected(_settings.Url));
        }
    }
}
