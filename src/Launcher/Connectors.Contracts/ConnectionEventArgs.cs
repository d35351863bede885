/*
 * Event data for connector outcomes: the session id is fixed at construction, while the session
 * type and extra text are optional and set afterwards.
 */
using System;

namespace Connectors.Contracts
{
    public class ConnectionEventArgs : EventArgs
    {
        public Guid UserSessionId { get; }
        public RemoteSessionTypes? RemoteSessionType { get; set; }

        public string ExtraInformation { get; set; }

        public ConnectionEventArgs(Guid userSessionId)
        {
            UserSessionId = userSessionId;
        }
    }
}
