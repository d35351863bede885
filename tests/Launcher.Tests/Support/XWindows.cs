using System;
using System.Diagnostics;

namespace Launcher.Tests.Support
{
    /// <summary>The X windows of the display that the tests run on (Xvfb in CI), through xdotool.</summary>
    public static class XWindows
    {
        /// <summary>Closes the session's window once the connector watches it (ProcessHelper.WaitForExit looks after a second).</summary>
        public static void Close(Guid userSessionId)
        {
            System.Threading.Thread.Sleep(3000);
            using var xdotool = Process.Start("xdotool", $"search --name {userSessionId} windowkill");
            xdotool.WaitForExit();
        }
    }
}
