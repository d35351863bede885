/*
 * Reads the ConnectorFocus section into a ConnectorFocusSettings, defaulting to disabled with a
 * zero interval when keys are missing.
 */
using System;
using Microsoft.Extensions.Configuration;

namespace Launcher.Presentation.Base.Configuration.ConnectorFocus
{
    public static class ConfigurationExtensions
    {
        public static ConnectorFocusSettings GetConnectorFocusSettings(this IConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Convert.ToBoolean accepts true or false in any letter case and throws
            // FormatException for other text such as 1; Convert.ToInt32 likewise throws for
            // non-numeric text.
            bool isEnabled = configuration["ConnectorFocus:IsEnabled"] != null && Convert.ToBoolean(configuration["ConnectorFocus:IsEnabled"]);
            int rotatingInterval = configuration["ConnectorFocus:RotatingInterval"] != null ? Convert.ToInt32(configuration["ConnectorFocus:RotatingInterval"]) : 0;

            return new ConnectorFocusSettings(isEnabled, rotatingInterval);
        }
    }
}
