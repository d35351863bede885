// Stand-in for MideZa.Core.Extensions.Configuration (an outside library of the launcher), written from its callers.
using System;
using System.Linq;
using Microsoft.Extensions.Configuration;

namespace MideZa.Core.Extensions.Configuration
{
    public static class ConfigurationExtensions
    {
        /// <summary>The value of <paramref name="key"/>, else that of <paramref name="fallbackKey"/>.</summary>
        public static string GetMicroServiceUrl(this IConfiguration configuration, string key, string fallbackKey)
        {
            var value = configuration[key];
            return string.IsNullOrWhiteSpace(value) ? configuration[fallbackKey] : value;
        }

        /// <summary>Replaces <paramref name="placeholder"/> with <paramref name="value"/> in every configuration value.</summary>
        public static void Replace(this IConfiguration configuration, string placeholder, string value)
        {
            foreach (var pair in configuration.AsEnumerable().Where(p => p.Value != null && p.Value.Contains(placeholder, StringComparison.Ordinal)).ToList())
            {
                configuration[pair.Key] = pair.Value.Replace(placeholder, value ?? string.Empty, StringComparison.Ordinal);
            }
        }
    }
}
