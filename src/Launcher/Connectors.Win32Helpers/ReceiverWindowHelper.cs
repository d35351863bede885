/*
 * Tracks the Citrix client window of a session by polling Win32WindowHelper.FindSessionWindow.
 * Waiting, the open check and closing all look up the window afresh on each call; no handle is
 * kept between calls.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Connectors.Win32Helpers
{
    /// <summary>The Citrix client's connection window, found by the user session id in its title.</summary>
    public class ReceiverWindowHelper : IReceiverWindowHelper
    {
        private const int CloseCheckInterval = 1000;

        public async Task<bool> WaitForWindowOpen(Guid userSessionId, int timeout, int checkInterval)
        {
            var stopwatch = Stopwatch.StartNew();
            // The window is checked before the clock, so an already open window yields true even
            // with a timeout of 0. With timeout 3000 and interval 1000, checks run near 0, 1, 2
            // and 3 s, and the result is false only after the last check also fails.
            while (!IsWindowOpen(userSessionId))
            {
                if (stopwatch.ElapsedMilliseconds >= timeout)
                {
                    return false;
                }

                await Task.Delay(checkInterval);
            }

            return true;
        }

        public async Task WaitForWindowClose(Guid userSessionId)
        {
            // There is no time limit: this polls once a second for as long as the window stays
            // open, and returns at once if the window is already shut.
            while (IsWindowOpen(userSessionId))
            {
                await Task.Delay(CloseCheckInterval);
            }
        }

        public bool IsWindowOpen(Guid userSessionId) => Win32WindowHelper.FindSessionWindow(userSessionId) != IntPtr.Zero;

        public bool CloseWindow(Guid userSessionId)
        {
            var window = Win32WindowHelper.FindSessionWindow(userSessionId);
            // True means only that WM_CLOSE was queued; it does not wait for the window to go
            // away.
            return window != IntPtr.Zero && Win32.PostMessage(window, Win32.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
