/*
 * Closes the Remote Desktop window of a user session and reports the outcome.
 */
using System;
using System.Threading.Tasks;

namespace Connectors.Win32Helpers
{
    public interface IRDPWindowHelper
    {
        Task<bool> CloseWindow(Guid userSessionId);
    }
}
