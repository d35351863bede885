/*
 * Drives launcher start-up. It first waits for the appliance to report healthy, then runs the
 * authentication, server configuration, registration, connection and connector focus steps in that
 * order, retrying the whole sequence on any exception. Progress is shown by writing a step text to
 * the activity view model's BootstrapStep before each step and clearing it at the end. A failed
 * health wait, or running out of retry attempts, ends in a call to the shutdown service rather
 * than a thrown exception.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Launcher.Presentation.Base.Bootstrapping.Helpers;
using Launcher.Resources;
using Launcher.Services.ActivityViewModel;
using Launcher.Services.Shutdown;
using Launcher.Settings;
using MideZa.Core.Bootstrapping;
using MideZa.HttpClients.Authentication;
using Microsoft.Extensions.Logging;

namespace Launcher.Presentation.Base.Bootstrapping
{
    public class LauncherBootstrapper : IAsyncBootstrapper
    {
        private readonly LaunchersHubSettings _launchersHubSettings;
        private readonly IActivityViewModel _activityViewModel;
        private readonly TokenManagerBootstrapper _tokenManagerBootstrapper;
        private readonly IRegistrationBootstrapper _registrationBootstrapper;
        private readonly IConnectionBootstrapper _connectionBootstrapper;
        private readonly IConnectorFocusBootstrapper _connectorFocusBootstrapper;
        private readonly ISystemConfigurationBootstrapper _systemConfigurationBootstrapper;
        private readonly IShutdownService _lifecycle;
        private readonly IApplianceHealthChecker _applianceHealthChecker;
        private readonly ILogger _logger;

        public LauncherBootstrapper(LaunchersHubSettings launchersHubSettings,
                                    IActivityViewModel activityViewModel,
                                    TokenManagerBootstrapper tokenManagerBootstrapper,
                                    IRegistrationBootstrapper registrationBootstrapper,
                                    IConnectionBootstrapper connectionBootstrapper,
                                    IConnectorFocusBootstrapper connectorFocusBootstrapper,
                                    ISystemConfigurationBootstrapper systemConfigurationBootstrapper,
                                    IShutdownService lifecycle,
                                    IApplianceHealthChecker applianceHealthChecker,
                                    ILogger<LauncherBootstrapper> logger)
        {
            _launchersHubSettings = launchersHubSettings ?? throw new ArgumentNullException(nameof(launchersHubSettings));
            _activityViewModel = activityViewModel ?? throw new ArgumentNullException(nameof(activityViewModel));
            _tokenManagerBootstrapper = tokenManagerBootstrapper ?? throw new ArgumentNullException(nameof(tokenManagerBootstrapper));
            _registrationBootstrapper = registrationBootstrapper ?? throw new ArgumentNullException(nameof(registrationBootstrapper));
            _connectionBootstrapper = connectionBootstrapper ?? throw new ArgumentNullException(nameof(connectionBootstrapper));
            _connectorFocusBootstrapper = connectorFocusBootstrapper ?? throw new ArgumentNullException(nameof(connectorFocusBootstrapper));
            _systemConfigurationBootstrapper = systemConfigurationBootstrapper ?? throw new ArgumentNullException(nameof(systemConfigurationBootstrapper));
            _lifecycle = lifecycle ?? throw new ArgumentNullException(nameof(lifecycle));
            _applianceHealthChecker = applianceHealthChecker ?? throw new ArgumentNullException(nameof(applianceHealthChecker));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task Bootstrap()
        {
            // Health polling is capped at 20 minutes with a 10 second pause between checks, so
            // roughly 120 checks at most; on timeout the launcher shuts down without attempting
            // any bootstrap step.
            if (!await WaitForHealthyAppliance(timeoutInMinutes: 20, intervalInSeconds: 10))
            {
                _lifecycle.Shutdown();
                return;
            }

            int maxAttemptsCount = _launchersHubSettings.MaxReconnectAttempts;
            TimeSpan reconnectionDelay = _launchersHubSettings.ReconnectionDelay;
            // Example with the LaunchersHub configuration defaults (30 attempts, 1 second delay):
            // up to 30 full runs of BootstrapInternal, each failure followed by a 1 second wait,
            // including the last one before Shutdown. A MaxAttempts of 0 skips the loop and shuts
            // down at once.
            for (int i = 0; i < maxAttemptsCount; i++)
            {
                try
                {
                    await BootstrapInternal();

                    // Success returns here, and this is the only way out of the loop that skips
                    // the final Shutdown call.
                    return;
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, TextResources.Bootstrapping.Error(ex.Message));
                    // Only whole seconds are logged because of the cast; the delay itself uses the
                    // full TimeSpan.
                    _logger.LogInformation(TextResources.Launcher.WaitSeconds((int) reconnectionDelay.TotalSeconds));
                    await Task.Delay(reconnectionDelay);
                }
            }

            _lifecycle.Shutdown();
        }

        /// <summary>
        /// Each retry restarts from authentication, so every step here runs again even if it
        /// succeeded in an earlier attempt.
        /// </summary>
        private async Task BootstrapInternal()
        {
            _activityViewModel.BootstrapStep = TextResources.Bootstrapping.BootstrapStepAuthenticating();
            await _tokenManagerBootstrapper.Bootstrap();

            _activityViewModel.BootstrapStep = TextResources.Bootstrapping.BootstrapStepReadingServerConfiguration();
            await _systemConfigurationBootstrapper.Bootstrap();

            _activityViewModel.BootstrapStep = TextResources.Bootstrapping.BootstrapStepRegistering();
            await _registrationBootstrapper.Bootstrap();

            _activityViewModel.BootstrapStep = TextResources.Bootstrapping.BootstrapStepConnecting();
            await _connectionBootstrapper.Bootstrap();

            // Connector focus bootstrapping is synchronous and only starts its rotation loop, so
            // the step text is cleared right after it without waiting for any rotation.
            _connectorFocusBootstrapper.Bootstrap();

            _activityViewModel.BootstrapStep = string.Empty;
        }

        private async Task<bool> WaitForHealthyAppliance(int timeoutInMinutes, int intervalInSeconds)
        {
            _activityViewModel.BootstrapStep = TextResources.Bootstrapping.BootstrapStepCheckingApplianceHealth();
            _logger.LogInformation(TextResources.Bootstrapping.CheckingApplianceHealth(timeoutInMinutes));

            Stopwatch stopwatch = Stopwatch.StartNew();
            // Elapsed time is checked before each attempt, so a check that starts just under the
            // limit still runs, and time spent inside CheckApplianceHealth also counts toward the
            // limit.
            while (stopwatch.Elapsed.TotalMinutes < timeoutInMinutes)
            {
                if (await _applianceHealthChecker.CheckApplianceHealth())
                {
                    return true;
                }

                // The pause follows only a failed check; a healthy first check returns without any
                // delay.
                await Task.Delay(TimeSpan.FromSeconds(intervalInSeconds));
            }

            _logger.LogError(TextResources.Bootstrapping.ApplianceHealthCheckTimeout(timeoutInMinutes));
            return false;
        }
    }
}
