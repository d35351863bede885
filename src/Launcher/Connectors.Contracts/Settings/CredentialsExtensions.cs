/*
 * Formats a credential identity as UPN or down-level logon name depending on the domain.
 */
using System;
using System.Linq;

namespace Connectors.Contracts.Settings
{
    public static class CredentialsExtensions
    {
        public static string ToFullNameString(this ICredentials credentials)
        {
            var fullName = $"{credentials.Username}@{credentials.Domain}";
            var domainUser = $@"{credentials.Domain}\{credentials.Username}";

            if (!credentials.Domain.Contains("."))
            {
                return domainUser;
            }

            return fullName;
        }
    }
}
