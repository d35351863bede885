/*
 * Read-only view of what a connector needs for one session: its type, connection settings,
 * credentials and environment.
 */
using Connectors.Contracts.Settings;

namespace Launcher.Services.Session
{
    public interface ISessionSettings
    {
        string ConnectorType { get; }
        IConnectionSettings ConnectionSettings { get; }
        ICredentials Credentials { get; }
        string Environment { get; }
    }
}
