/*
 * Text of the messages that connectors share, covering connection progress, settings and
 * credential fields, process state and timeouts. Each builder inserts its arguments as text, and a
 * null argument comes out empty.
 */
namespace Launcher.Resources
{
    public static partial class TextResources
    {
        public static class CommonConnector
        {
            public static string AddUserSessionToListOfConnections(object value) => $"Adding user session {value} to the list of connections";

            public static string CleaningUpConnection() => "Cleaning up the connection";

            public static string ConnectionObtained() => "Connection obtained";

            public static string ConnectorSettings() => "Connector settings";

            /// <summary>
            /// The first argument goes before the "x" and the second after it: (1920, 1080) gives
            /// "Connection window size: 1920x1080".
            /// </summary>
            public static string ConnectorWindowSize(object value, object other) => $"Connection window size: {value}x{other}";

            public static string CouldNotFindProcessFileName() => "Could not find the process file name in the command line";

            public static string Credentials() => "Credentials";

            public static string Domain(object value) => $"Domain: {value}";

            public static string Email(object value) => $"Email: {value}";

            public static string ExceptionThrown(object value) => $"Exception thrown: {value}";

            public static string NewConnectionWindowCreatedForUserSession(object value) => $"New connection window created for user session {value}";

            public static string Password(object value) => $"Password: {value}";

            public static string ProcessTerminated() => "The process terminated";

            public static string RemoteSessionTypeDetected(object value) => $"Remote session type detected: {value}";

            public static string ResourceNotFoundByName(object value) => $"Resource '{value}' was not found";

            /// <summary>
            /// The value is read as seconds: 2.5 gives "Response received after 2.5 seconds".
            /// </summary>
            public static string ResponseReceived(object value) => $"Response received after {value} seconds";

            public static string Timeout() => "Timed out waiting for the connection";

            public static string UserSessionCancelled() => "The user session was cancelled";

            public static string Username(object value) => $"Username: {value}";

            public static string ValueCannotBeNullOrWhitespace() => "Value cannot be null or whitespace";
        }
    }
}
