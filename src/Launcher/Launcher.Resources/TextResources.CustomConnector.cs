/*
 * Text of the messages the custom connector logs about building its command line and running its
 * process.
 */
namespace Launcher.Resources
{
    public static partial class TextResources
    {
        public static class CustomConnector
        {
            public static string CommandLineCannotBeBuilt(object value) => $"The command line cannot be built: {value}";

            public static string ConnectionEnded(object value) => $"The process ended the connection with exit code {value}";

            /// <summary>
            /// The process name is quoted first and the reason follows: ("app.exe", "access
            /// denied") gives "'app.exe' cannot be started: access denied".
            /// </summary>
            public static string ProcessCannotBeStarted(object value, object other) => $"'{value}' cannot be started: {other}";

            public static string ProcessExited(object value) => $"The process exited with code {value}";

            public static string ProcessStarted(object value) => $"Process {value} started";
        }
    }
}
