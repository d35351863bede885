/*
 * Tracks connection windows by user session so focus can be moved between them.
 */
using System;
using Launcher.OS.Interfaces;

namespace Connectors.Contracts.Connector
{
    public interface IConnectorFocusService
    {
        void AddConnectorWindow(ConnectionWindow connectionWindow);
        void RemoveConnectorWindow(Guid userSessionId);
        void SwitchFocus();
    }
}
