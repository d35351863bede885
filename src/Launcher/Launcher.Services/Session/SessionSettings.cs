/*
 * Immutable bundle of a session's connector type, connection settings, credentials and
 * environment. The constructor stores each argument as given, with no null checks, so any property
 * can be null.
 */
using Connectors.Contracts.Settings;

namespace Launcher.Services.Session
{
    public class SessionSettings : ISessionSettings
    {
        public string ConnectorType { get; }
        public IConnectionSettings ConnectionSettings { get; }
        public ICredentials Credentials { get; }
        public string Environment { get; }

        public SessionSettings(string connectorType, IConnectionSettings connectionSettings, ICredentials credentials, string environment)
        {
            ConnectorType = connectorType;
            ConnectionSettings = connectionSettings;
            Credentials = credentials;
            Environment = environment;
        }
    }
}
