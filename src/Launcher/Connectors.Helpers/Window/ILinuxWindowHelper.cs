/*
 * Contract for finding a session's connection window by its id in the window title.
 */
using System;
using Launcher.OS.Interfaces;

namespace Connectors.Helpers.Window
{
    public interface ILinuxWindowHelper
    {
        ConnectionWindow GetConnectionWindow(Guid userSessionId);
        bool SearchForWindow(Guid userSessionId);
    }
}
