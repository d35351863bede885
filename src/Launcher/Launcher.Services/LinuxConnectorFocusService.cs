/*
 * Brings a connection window to the front on Linux by running xdotool's windowactivate command,
 * with the tool's path resolved by the process helper.
 */
using System;
using Connectors.Helpers;
using Launcher.OS.Interfaces;

namespace Launcher.Services
{
    public class LinuxConnectorFocusService : ConnectorFocusServiceBase
    {
        private readonly IProcessHelper _processHelper;

        public LinuxConnectorFocusService(IProcessHelper processHelper)
        {
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
        }

        protected override void Activate(ConnectionWindow window)
        {
            // The window handle is written in its default string form as the only argument after
            // windowactivate.
            _processHelper.ExecuteCommand(_processHelper.GetCommandPath("xdotool"), $"windowactivate {window.Win32Handle}");
        }
    }
}
