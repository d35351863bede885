/*
 * Builds the NetScaler connector's log and error messages as strings, in one nested class of the
 * partial TextResources class. Each method either returns a fixed sentence or writes its single
 * object argument into the text with string interpolation. Interpolation uses the argument's
 * ToString and writes nothing for null.
 */
namespace Launcher.Resources
{
    public static partial class TextResources
    {
        public static class NetScalerConnector
        {
            public static string AuthenticationFailed() => "Authentication failed";

            /// <summary>
            /// The value is wrapped in single quotes, so CantSaveIcaFile("a.ica") gives "Can't save
            /// the ICA file 'a.ica'", and a null value gives empty quotes.
            /// </summary>
            public static string CantSaveIcaFile(object value) => $"Can't save the ICA file '{value}'";

            public static string ConnectionDone() => "Connection done";

            public static string ConnectionFinished() => "Connection finished";

            public static string ConnectionWindowCannotBeFound() => "The connection window cannot be found";

            /// <summary>
            /// The value goes right after the words "user session", as in
            /// NoCloseConfirmationForWindow, WaitingForWindowToClose and WindowClosed.
            /// </summary>
            public static string ConnectionWindowClosed(object value) => $"The connection window of user session {value} closed";

            public static string CurlSSLError() => "curl could not verify the server's SSL certificate";

            /// <summary>
            /// The exit code is written bare, so CurlUncaughtError(2) gives "curl failed with exit
            /// code 2".
            /// </summary>
            public static string CurlUncaughtError(object value) => $"curl failed with exit code {value}";

            public static string DoneListening() => "Done listening";

            public static string IcaDownloadEmpty() => "The downloaded ICA file is empty";

            public static string LoginFieldsCantBeRetrieved() => "The login fields can't be retrieved";

            public static string NoAvailableResource(object value) => $"No available resource named '{value}'";

            public static string NoCloseConfirmationForWindow(object value) => $"No close confirmation for the window of user session {value}";

            public static string ProcessFound() => "Process found";

            public static string ReadingConfigurationFailed() => "Reading the configuration failed";

            public static string ServerCheckFailed(object value) => $"Server check failed for '{value}'";

            public static string StartingIcaFile() => "Starting the ICA file";

            public static string UnableToSetIca() => "Unable to set the ICA client";

            public static string WaitingForProcessStart() => "Waiting for the process to start";

            public static string WaitingForWindowToClose(object value) => $"Waiting for the window of user session {value} to close";

            public static string WindowAlreadyClosed() => "The window is already closed";

            public static string WindowClosed(object value) => $"The window of user session {value} was closed";

            public static string WindowNotFound() => "The window was not found";

            public static string WrongCredentials() => "Wrong credentials";

            public static string XdoToolNotAvailable() => "xdotool is not available";
        }
    }
}
