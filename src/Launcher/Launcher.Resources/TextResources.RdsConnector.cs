/*
 * Supplies the RDS connector's message texts as methods of a nested class in the partial
 * TextResources class, separate from the NetScaler and StoreFront classes, which repeat some of
 * the same method names. Parameterless methods return a fixed sentence. The rest interpolate one
 * object argument, and a null argument leaves an empty gap.
 */
namespace Launcher.Resources
{
    public static partial class TextResources
    {
        public static class RdsConnector
        {
            public static string AccessDenied() => "Access denied";

            public static string AccountDisabled() => "The account is disabled";

            public static string AccountExpired() => "The account has expired";

            public static string AccountLockedOut() => "The account is locked out";

            public static string AccountRestricted() => "The account is restricted";

            public static string CannotGetResource(object value) => $"Cannot get the resource '{value}'";

            public static string ClientRevoked() => "The client was revoked";

            /// <summary>
            /// Everything after the colon is the argument's ToString, so an exception passed here
            /// adds its full ToString text, including type and message.
            /// </summary>
            public static string ConnectionFailed(object value) => $"Connection failed: {value}";

            public static string ConnectionWindowCannotBeFound() => "The connection window cannot be found";

            public static string ErrorCreatingRdpFile(object value) => $"Error creating the RDP file: {value}";

            public static string FileCreated(object value) => $"File '{value}' created";

            public static string LogonTypeNotGranted() => "The logon type is not granted";

            public static string NoAvailableComputers() => "No computers are available";

            /// <summary>
            /// Unlike the NetScaler version, this one takes no argument and names no resource.
            /// </summary>
            public static string NoAvailableResource() => "No resource is available";

            public static string NoCloseConfirmationForWindow(object value) => $"No close confirmation for the window of user session {value}";

            public static string ObtainingTemplates() => "Obtaining the templates";

            public static string PasswordExpired() => "The password has expired";

            public static string PasswordMustChange() => "The password must be changed";

            public static string ProcessExited() => "The process exited";

            public static string ProcessIdNotKnown() => "The process id is not known";

            /// <summary>
            /// Pairs with SuppressCertificateErrors: both quote the value, so passing the same host
            /// to each gives matching log lines.
            /// </summary>
            public static string RemoveCertErrorsSuppression(object value) => $"Removing the certificate error suppression for '{value}'";

            /// <summary>
            /// Process values are not quoted, unlike the file names in FileCreated and
            /// WritingToFile.
            /// </summary>
            public static string StartListeningProcess(object value) => $"Start listening to process {value}";

            public static string StopListeningProcess(object value) => $"Stop listening to process {value}";

            public static string SuppressCertificateErrors(object value) => $"Suppressing certificate errors for '{value}'";

            public static string WindowClosed(object value) => $"The window of user session {value} was closed";

            public static string WritingToFile(object value) => $"Writing to file '{value}'";

            public static string WrongCredentials() => "Wrong credentials";

            public static string XdoToolNotAvailable() => "xdotool is not available";
        }
    }
}
