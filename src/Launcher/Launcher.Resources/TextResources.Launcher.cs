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

            public static string OnUserSession(object value, object other) => $"Connection requested for user session {value} in environment '{other}'";

            public static string OnUserSessionEnded(object value) => $"User session {value} ended";

            public static string SessionSettingsNotFound(object value) => $"Session settings not found for user session {value}";

            public static string UserSessionEnded(object value) => $"Stopping the connection of user session {value}";

            public static string UserSessionEventError(object value) => $"Error sending the user session event: {value}";

            public static string WaitForReconnectComplete() => "Waiting for the hub connection to reconnect";

            public static string WaitSeconds(object value) => $"Waiting {value} seconds";
        }
    }
}
