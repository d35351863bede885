/*
 * Adds a fixed connector tag in front of every message and logs it at the given level, which
 * defaults to Information.
 */
using Microsoft.Extensions.Logging;

namespace Connectors.NetScaler.Helpers.Extensions
{
    internal static class LoggerExtensions
    {
        public static void LogWithConnectorName(this ILogger logger, string message, LogLevel level = LogLevel.Information)
        {
            logger.Log(level, $"[NetScalerConnector]: {message}");
        }
    }
}
