/*
 * Maps the text printed by a Linux RDP client run to a message the user can read. The caller
 * passes the process's error output and standard output, and the code looks in both for a known
 * error code name. The message for the matching code comes from a static table. Error output is
 * searched first, so a code there wins over one in standard output. Output that contains no known
 * code yields null, and the caller then chooses its own wording.
 */
using System.Collections.Generic;
using System.Linq;
using Launcher.Resources;

namespace Connectors.RDS.Linux
{
    public static class LinuxErrorsHelper
    {
        /// <summary>
        /// Keys are error code names, searched for as substrings of the output, and values are the
        /// messages to show. The values are built once, when the class is first used. Several keys
        /// share one message; for example, all three credential codes map to WrongCredentials.
        /// </summary>
        private static readonly Dictionary<string, string> ErrorMessages =
            new Dictionary<string, string>
            {
                //see http://lists.freerdp.org/pipermail/freerdp-commit/2014-January/012867.html
                {"ERRCONNECT_CONNECT_CANCELLED", TextResources.RdsConnector.ConnectionFailed("connection was cancelled")},
                {"ERRCONNECT_CONNECT_FAILED", TextResources.RdsConnector.ConnectionFailed("cannot reach server")},
                {"ERRCONNECT_POST_CONNECT_FAILED", TextResources.RdsConnector.ConnectionFailed("post-connect step failed")},
                {"ERRCONNECT_PRE_CONNECT_FAILED", TextResources.RdsConnector.ConnectionFailed("pre-connect step failed")},
                {"ERRCONNECT_SECURITY_NEGO_CONNECT_FAILED", TextResources.RdsConnector.ConnectionFailed("security negotiation error")},
                {"ERRCONNECT_CONNECT_TRANSPORT_FAILED", TextResources.RdsConnector.ConnectionFailed("connection transport error")},
                {"ERRCONNECT_DNS_ERROR", TextResources.RdsConnector.ConnectionFailed("DNS error")},
                {"ERRCONNECT_DNS_NAME_NOT_FOUND", TextResources.RdsConnector.ConnectionFailed("host name was not found in DNS")},
                {"ERRCONNECT_TLS_CONNECT_FAILED", TextResources.RdsConnector.ConnectionFailed("TLS error")},
                {"ERRCONNECT_KDC_UNREACHABLE", TextResources.RdsConnector.ConnectionFailed("KDC is unreachable")},

                {"ERRCONNECT_AUTHENTICATION_FAILED", TextResources.RdsConnector.WrongCredentials()},
                {"ERRCONNECT_LOGON_FAILURE", TextResources.RdsConnector.WrongCredentials()},
                //User did not enter the username or password.
                {"ERRCONNECT_NO_OR_MISSING_CREDENTIALS", TextResources.RdsConnector.WrongCredentials()},

                //see https://msdn.microsoft.com/en-us/library/windows/desktop/aa383645(v=vs.85).aspx
                {"ERRCONNECT_ACCESS_DENIED", TextResources.RdsConnector.AccessDenied()},
                {"ERRCONNECT_ACCOUNT_DISABLED", TextResources.RdsConnector.AccountDisabled()},
                {"ERRCONNECT_ACCOUNT_EXPIRED", TextResources.RdsConnector.AccountExpired()},
                {"ERRCONNECT_ACCOUNT_LOCKED_OUT", TextResources.RdsConnector.AccountLockedOut()},
                {"ERRCONNECT_ACCOUNT_RESTRICTION", TextResources.RdsConnector.AccountRestricted()},
                {"ERRCONNECT_CLIENT_REVOKED", TextResources.RdsConnector.ClientRevoked()},
                {"ERRCONNECT_LOGON_TYPE_NOT_GRANTED", TextResources.RdsConnector.LogonTypeNotGranted()},
                {"ERRCONNECT_PASSWORD_CERTAINLY_EXPIRED", TextResources.RdsConnector.PasswordExpired()},
                {"ERRCONNECT_PASSWORD_EXPIRED", TextResources.RdsConnector.PasswordExpired()},
                {"ERRCONNECT_PASSWORD_MUST_CHANGE", TextResources.RdsConnector.PasswordMustChange()},

                //see https://msdn.microsoft.com/en-us/library/cc240470.aspx
                {"ERRINFO_CB_CONNECTION_ERROR_INVALID_SETTINGS", TextResources.RdsConnector.NoAvailableResource()},
                {"ERRINFO_CB_DESTINATION_POOL_NOT_FREE", TextResources.RdsConnector.NoAvailableComputers()}
            };

        /// <summary>
        /// errorOutput must be non-null, because its Contains method is bound as the search
        /// predicate. standardOutput must also be non-null whenever errorOutput holds no known
        /// code. An empty string matches nothing.
        /// </summary>
        public static string GetErrorMessageFromOutput(string errorOutput, string standardOutput)
        {
            // Matching is ordinal and case-sensitive. The first key in the dictionary's
            // enumeration order that occurs anywhere in the text wins, so the table's order
            // decides, not each code's position in the output. For example, error output
            // containing "ERRCONNECT_DNS_ERROR" returns the DNS message, and standard output is
            // never searched.
            var matchingError = ErrorMessages.Keys.FirstOrDefault(errorOutput.Contains) ??
                                ErrorMessages.Keys.FirstOrDefault(standardOutput.Contains);
            // Neither stream named a listed code.
            if (matchingError == null)
            {
                return null;
            }

            return ErrorMessages[matchingError];
        }
    }
}
