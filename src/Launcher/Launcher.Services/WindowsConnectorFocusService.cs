/*
 * Brings a connection window to the foreground on Windows by passing its native handle to
 * Win32.SetForegroundWindow.
 */
using Connectors.Win32Helpers;
using Launcher.OS.Interfaces;

namespace Launcher.Services
{
    public class WindowsConnectorFocusService : ConnectorFocusServiceBase
    {
        protected override void Activate(ConnectionWindow window)
        {
            Win32.SetForegroundWindow(window.Win32Handle);
        }
    }
}
