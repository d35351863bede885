// Stand-in for MideZa.Core.Logging.Configuration (an outside library of the launcher), written from its callers:
// Serilog to a file and, when asked, to the console.
using System;
using MideZa.Core.Logging.Configuration.Model;
using Serilog;
using Serilog.Events;

namespace MideZa.Core.Logging.Configuration.Model
{
    public enum LogType
    {
        File
    }
}

namespace MideZa.Core.Logging.Configuration
{
    public class LoggingOptions
    {
        public string ComponentNamespace { get; set; }
        public LogEventLevel MinimumLogLevel { get; set; } = LogEventLevel.Information;
        public LogType LogType { get; set; } = LogType.File;
        public LogEventLevel? ConsoleSinkMinimumLogLevel { get; set; }
    }

    public class LogFilePathProvider
    {
        public string Path { get; }

        public LogFilePathProvider(string path)
        {
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }
    }

    public static class LoggerConfigurationExtensions
    {
        private const string Template = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] {Component} {ServerVersion} {SourceContext}: {Message:lj}{NewLine}{Exception}";

        public static LoggerConfiguration ConfigureLogging(this LoggerConfiguration configuration, Action<LoggingOptions> configure,
            LogFilePathProvider logFilePathProvider, string serverVersion)
        {
            var options = new LoggingOptions();
            configure?.Invoke(options);

            configuration = configuration.MinimumLevel.Is(options.MinimumLogLevel)
                .Enrich.WithProperty("Component", options.ComponentNamespace ?? string.Empty)
                .Enrich.WithProperty("ServerVersion", serverVersion ?? string.Empty);

            if (options.LogType == LogType.File && logFilePathProvider != null)
            {
                configuration = configuration.WriteTo.File(logFilePathProvider.Path, outputTemplate: Template);
            }

            if (options.ConsoleSinkMinimumLogLevel.HasValue)
            {
                configuration = configuration.WriteTo.Console(options.ConsoleSinkMinimumLogLevel.Value, Template);
            }

            return configuration;
        }
    }
}
