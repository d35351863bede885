/*
 * Text of the launcher's own messages, covering hub connection state, user session events,
 * registration, queued work and bootstrapping. Each builder inserts its arguments as text, and a
 * null argument comes out empty.
 */
namespace Launcher.Resources
{
    public static partial class TextResources
    {
        public static class Launcher
        {
            public static string ConnectionEventReceived() => "connection event received";

            public static string ConnectorNotFound(object value) => $"No connector found for connector type '{value}'";

            public static string ConnectorNotFoundOnAbort(object value) => $"No connector found to abort for user session {value}";

            public static string ConnectorNotFoundOnLoggingOff(object value) => $"No connector found to log off for user session {value}";

            public static string ErrorWhenAbortingConnection(object value) => $"Error when aborting the connection: {value}";

            public static string ErrorWhenCreatingSessionProperty(object value) => $"Error when creating the session property: {value}";

            public static string InvalidEvent(object value) => $"Invalid user session event: {value}";

            public static string OnLoggingOff(object value) => $"Logging off user session {value}";

            /// <summary>
            /// The session id comes first and the environment name second.
            /// </summary>
            public static string OnUserSession(object value, object other) => $"Connection requested for user session {value} in environment '{other}'";

            public static string OnUserSessionEnded(object value) => $"User session {value} ended";

            public static string SessionSettingsNotFound(object value) => $"Session settings not found for user session {value}";

            public static string UserSessionEnded(object value) => $"Stopping the connection of user session {value}";

            public static string UserSessionEventError(object value) => $"Error sending the user session event: {value}";

            public static string WaitForReconnectComplete() => "Waiting for the hub connection to reconnect";

            public static string WaitSeconds(object value) => $"Waiting {value} seconds";

            public static string BootstrapStep(object value) => $"Bootstrap step: {value}";

            /// <summary>
            /// ConnectionService passes the exception message, which may be null; the sentence then
            /// ends after the colon.
            /// </summary>
            public static string HubClosed(object value) => $"The launchers hub connection closed: {value}";

            /// <summary>
            /// ConnectionService passes the hub URL, which is shown in quotes.
            /// </summary>
            public static string HubConnected(object value) => $"Connected to the launchers hub at '{value}'";

            public static string HubReconnecting(object value) => $"Reconnecting to the launchers hub: {value}";

            public static string LauncherRegistered(object value, object other) => $"Launcher '{value}' version {other} registered";

            public static string QueuedWorkFailed(object value) => $"Queued user session work failed: {value}";

            /// <summary>
            /// The version comes first and the address second: ("5.0", "host") gives "Appliance
            /// version 5.0 at 'host'".
            /// </summary>
            public static string ServerVersion(object value, object other) => $"Appliance version {value} at '{other}'";

            /// <summary>
            /// The arguments appear in order as session id, name and environment, each filling its
            /// own slot.
            /// </summary>
            public static string UserSessionAdded(object value, object other, object third) => $"User session {value} of '{other}' in environment '{third}' added";

            public static string UserSessionState(object value, object other) => $"User session {value}: {other}";
        }
    }
}
