/*
 * Finds, awaits and closes the Citrix client window of a user session, which is identified by the
 * session id in the window title.
 */
using System;
using System.Threading.Tasks;

namespace Connectors.Win32Helpers
{
    public interface IReceiverWindowHelper
    {
        Task<bool> WaitForWindowOpen(Guid userSessionId, int timeout, int checkInterval);
        Task WaitForWindowClose(Guid userSessionId);
        bool IsWindowOpen(Guid userSessionId);
        bool CloseWindow(Guid userSessionId);
    }
}
