/*
 * Per-connection input: a parameter map, a required target and an optional ended-delay override.
 */
using System;
using System.Collections.Generic;

namespace Connectors.Contracts.Settings
{
    public class ConnectionSettings : IConnectionSettings
    {
        public IReadOnlyDictionary<string, string> Parameters { get; }
        public string Target { get; }
        /// <summary>
        /// Settable here although IConnectionSettings only exposes a getter; null means no
        /// override.
        /// </summary>
        public int? SendConnectionEndedAfter { get; set; }

        public ConnectionSettings(IReadOnlyDictionary<string, string> parameters, string target)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            // A whitespace-only target passes this check, because only null and empty are
            // rejected.
            if (string.IsNullOrEmpty(target))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(target));
            }

            // Stores the caller's dictionary reference as given.
            Parameters = parameters;
            Target = target;
        }
    }
}
