/*
 * Immutable hub connection settings. The constructor rejects a null URL but accepts any reconnect
 * attempt count and delay without range checks.
 */
using System;

namespace Launcher.Settings
{
    public class LaunchersHubSettings
    {
        public Uri Url { get; }
        public int MaxReconnectAttempts { get; }
        public TimeSpan ReconnectionDelay { get; }

        public LaunchersHubSettings(Uri url, int maxReconnectAttempts, TimeSpan reconnectionDelay)
        {
            Url = url ?? throw new ArgumentNullException(nameof(url));
            MaxReconnectAttempts = maxReconnectAttempts;
            ReconnectionDelay = reconnectionDelay;
        }
    }
}
