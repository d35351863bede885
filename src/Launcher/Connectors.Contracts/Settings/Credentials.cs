/*
 * Account credentials validated on construction: username, password and domain must be non-blank,
 * while email and the custom-field list must only be non-null.
 */
using System;
using System.Collections.Generic;

namespace Connectors.Contracts.Settings
{
    public class Credentials : ICredentials
    {
        public string Username { get; }
        public string Password { get; }
        public string Domain { get; }
        public string Email { get; }
        public List<AccountCustomField> Fields { get; }

        public Credentials(string username, string password, string domain, string email, List<AccountCustomField> fields)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                // ArgumentNullException is thrown even for empty or whitespace text, not only for
                // null.
                throw new ArgumentNullException(nameof(username));
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentNullException(nameof(password));
            }

            if (string.IsNullOrWhiteSpace(domain))
            {
                throw new ArgumentNullException(nameof(domain));
            }

            Username = username;
            Password = password;
            Domain = domain;
            // An empty email is accepted; only null is rejected.
            Email = email ?? throw new ArgumentNullException(nameof(email));
            // Stored as the same mutable list the caller passed, so later changes to it are
            // visible here.
            Fields = fields ?? throw new ArgumentNullException(nameof(fields));
        }
    }
}
