/*
 * Headless variant of the Linux window helper: no window geometry can be obtained, so
 * GetConnectionWindow only logs a warning and returns null, while SearchForWindow still asks
 * xdotool whether any window title contains the session id.
 */
using System;
using Launcher.OS.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.Helpers.Window
{
    public class ContainerWindowHelper : ILinuxWindowHelper
    {
        private readonly ILogger<LinuxWindowHelper> _logger;
        private readonly IProcessHelper _processHelper;

        public ContainerWindowHelper(
            ILogger<LinuxWindowHelper> logger,
            IProcessHelper processHelper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
        }

        public ConnectionWindow GetConnectionWindow(Guid userSessionId)
        {
            _logger.LogWarning(TextResources.ConnectorFocus.HeadlessConnectorConnectorFocusUnavailable());
            return null;
        }

        public bool SearchForWindow(Guid userSessionId)
        {
            var xdoToolPath = _processHelper.GetCommandPath("xdotool");
            // If xdotool cannot be resolved the path is empty, ExecuteCommand returns null and the
            // method throws instead of returning false.
            var process = _processHelper.ExecuteCommand(xdoToolPath, $"search --name {userSessionId}");
            if (process == null)
            {
                throw new InvalidOperationException(TextResources.ConnectorHelpers.XdoToolNotAvailable());
            }

            using (var reader = process.StandardOutput)
            {
                var output = reader.ReadToEnd();
                // xdotool search prints one matching window id per line, so any non-blank output
                // means at least one window was found.
                return !string.IsNullOrWhiteSpace(output);
            }
        }
    }
}
