/*
 * Read-only view of a connection's parameters, target and optional ended-delay override.
 */
using System.Collections.Generic;

namespace Connectors.Contracts.Settings
{
    public interface IConnectionSettings
    {
        IReadOnlyDictionary<string, string> Parameters { get; }
        string Target { get; }
        int? SendConnectionEndedAfter { get; }
    }
}
