/*
 * Reads the DOTNET_RUNNING_IN_CONTAINER value, which .NET container images set as an environment
 * variable, into RuntimeSettings; a missing key gives false.
 */
using System;
using Microsoft.Extensions.Configuration;

namespace Launcher.Presentation.Base.Configuration.Runtime
{
    public static class ConfigurationExtensions
    {
        public static RuntimeSettings GetRuntimeSettings(this IConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            return new RuntimeSettings(configuration.GetValue<bool>("DOTNET_RUNNING_IN_CONTAINER"));
        }
    }
}
