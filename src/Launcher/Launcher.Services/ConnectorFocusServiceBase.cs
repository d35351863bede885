/*
 * Keeps at most one window per user session id, since adding a session's window replaces any
 * earlier one. Each switch picks the next open window in turn and passes it to the subclass's
 * Activate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connectors.Contracts.Connector;
using Launcher.OS.Interfaces;

namespace Launcher.Services
{
    /// <summary>Keeps the connection windows in order; each switch brings the next open one to the front.</summary>
    public abstract class ConnectorFocusServiceBase : IConnectorFocusService
    {
        private readonly List<ConnectionWindow> _windows = new List<ConnectionWindow>();
        private int _next;

        public void AddConnectorWindow(ConnectionWindow connectionWindow)
        {
            lock (_windows)
            {
                _windows.RemoveAll(w => w.UserSessionId == connectionWindow.UserSessionId);
                _windows.Add(connectionWindow);
            }
        }

        public void RemoveConnectorWindow(Guid userSessionId)
        {
            lock (_windows)
            {
                _windows.RemoveAll(w => w.UserSessionId == userSessionId);
            }
        }

        public void SwitchFocus()
        {
            ConnectionWindow window;
            lock (_windows)
            {
                var open = _windows.Where(w => w.IsOpened).ToList();
                if (open.Count == 0)
                {
                    return;
                }

                // The modulo here covers an open list that shrank since the last switch: with
                // _next at 2 and three windows cut to two open, 2 % 2 picks open[0] and _next
                // becomes 1.
                window = open[_next % open.Count];
                _next = (_next + 1) % open.Count;
            }

            // Activate runs outside the lock, so a slow activation does not block adding or
            // removing windows.
            Activate(window);
        }

        protected abstract void Activate(ConnectionWindow window);
    }
}
