/*
 * Adds an ILogger extension that prefixes every message with a fixed connector tag and logs it at
 * the given level, which defaults to Information.
 */
using Microsoft.Extensions.Logging;

namespace Connectors.StoreFront.Helpers.Extensions
{
    static class LoggerExtensions
    {
        public static void LogWithConnectorName(this ILogger logger, string message, LogLevel level = LogLevel.Information)
        {
            logger.Log(level, $"[StoreFrontConnector]: {message}");
        }
    }
}
