using System;
using System.Threading.Tasks;

namespace Connectors.Win32Helpers
{
    /// <summary>The Remote Desktop client's window, found by the user session id in its title.</summary>
    public class RDPWindowHelper : IRDPWindowHelper
    {
        private const int CloseTimeout = 10000;
        private const int CheckInterval = 500;

        /// <summary>Asks the window to close (WM_CLOSE); true once it is gone.</summary>
        public async Task<bool> CloseWindow(Guid userSessionId)
        {
            var window = Win32WindowHelper.FindSessionWindow(userSessionId);
            if (window == IntPtr.Zero || !Win32.PostMessage(window, Win32.WM_CLOSE, IntPtr.Zero, IntPtr.Zero))
            {
                return false;
            }

            for (var waited = 0; waited < CloseTimeout; waited += CheckInterval)
            {
                await Task.Delay(CheckInterval);
                if (Win32WindowHelper.FindSessionWindow(userSessionId) == IntPtr.Zero)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
