/*
 * Read-only account identity and custom fields handed to connectors.
 */
using System.Collections.Generic;

namespace Connectors.Contracts.Settings
{
    public interface ICredentials
    {
        string Username { get; }
        string Password { get; }
        string Domain { get; }
        string Email { get; }
        List<AccountCustomField> Fields { get; }
    }
}
