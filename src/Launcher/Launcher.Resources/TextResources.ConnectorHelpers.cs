/*
 * Text of the messages from the connector helpers: command availability, encryption buffers and
 * the xdotool and window-search steps.
 */
namespace Launcher.Resources
{
    public static partial class TextResources
    {
        public static class ConnectorHelpers
        {
            public static string CommandNotAvailable(object value) => $"Command '{value}' is not available";

            public static string CouldNotAllocateEntropyBuffer() => "Could not allocate the entropy buffer";

            public static string CouldNotAllocatePlainTextBuffer() => "Could not allocate the plain text buffer";

            public static string EncryptionFailed() => "Encryption failed";

            /// <summary>
            /// The error comes first and the remaining tries second: ("not found", 2) gives "...:
            /// not found; 2 tries left".
            /// </summary>
            public static string ErrorSearchingConnectionWindow(object value, object other) => $"Error searching the connection window: {value}; {other} tries left";

            public static string ExceptionMarshallingData(object value) => $"Exception marshalling data: {value}";

            public static string WhichNotAvailable() => "The 'which' command is not available";

            public static string XdoToolError(object value) => $"xdotool error: {value}";

            public static string XdoToolNoWindowFound() => "xdotool found no window";

            public static string XdoToolNoWindowGeometryFound() => "xdotool found no window geometry";

            public static string XdoToolNotAvailable() => "xdotool is not available";
        }
    }
}
