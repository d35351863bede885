/*
 * Reads the connector focus settings once. When enabled, it starts an endless background loop that
 * calls SwitchFocus after every interval; when disabled, it only logs. The interval is
 * RotatingInterval taken as seconds, so a setting of 15 switches focus every 15 seconds.
 */
using System;
using System.Threading.Tasks;
using Connectors.Contracts.Connector;
using Launcher.Presentation.Base.Configuration.ConnectorFocus;
using Microsoft.Extensions.Logging;
using Launcher.Resources;

namespace Launcher.Presentation.Base.Bootstrapping
{
    public class ConnectorFocusBootstrapper : IConnectorFocusBootstrapper
    {
        private readonly IConnectorFocusService _connectorFocusService;
        private readonly IConnectorFocusSettings _connectorFocusSettings;
        private readonly ILogger _logger;

        public ConnectorFocusBootstrapper(IConnectorFocusService connectorFocusService, IConnectorFocusSettings connectorFocusSettings, ILogger<ConnectorFocusBootstrapper> logger)
        {
            _connectorFocusService = connectorFocusService ?? throw new ArgumentNullException(nameof(connectorFocusService));
            _connectorFocusSettings = connectorFocusSettings ?? throw new ArgumentNullException(nameof(connectorFocusSettings));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public void Bootstrap()
        {
            if (_connectorFocusSettings.IsEnabled)
            {
                _logger.LogInformation(TextResources.Bootstrapping.ConnectorFocusIsEnabledWithRotatingInterval(_connectorFocusSettings.RotatingInterval));
                // The task from StartRotating is not awaited, so Bootstrap returns as soon as the
                // first delay begins and the loop keeps running on its own.
                StartRotating(TimeSpan.FromSeconds(_connectorFocusSettings.RotatingInterval));
            }
            else
            {
                _logger.LogInformation(TextResources.Bootstrapping.ConnectorFocusIsDisabled());
            }
        }

        private async Task StartRotating(TimeSpan rotatingInterval)
        {
            while (true)
            {
                // The delay comes first, so the first switch happens one full interval after
                // bootstrap, not immediately.
                await Task.Delay(rotatingInterval);
                _connectorFocusService.SwitchFocus();
            }
        }
    }
}
