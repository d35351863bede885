/*
 * Locates a session's connection window on a Linux desktop by running xdotool, resolved via
 * `which` on each call, and searching for windows whose name contains the session id.
 * GetConnectionWindow retries the geometry query and parses window id, width and height from its
 * text output; SearchForWindow only reports whether any match exists. Both rely on ExecuteCommand
 * waiting for the tool to exit before its output streams are read.
 */
using System;
using System.IO;
using System.Threading;
using Launcher.OS.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.Helpers.Window
{
    public class LinuxWindowHelper : ILinuxWindowHelper
    {
        private readonly IProcessHelper _processHelper;
        private readonly ILogger<LinuxWindowHelper> _logger;

        public LinuxWindowHelper(IProcessHelper processHelper, ILogger<LinuxWindowHelper> logger)
        {
            _processHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public ConnectionWindow GetConnectionWindow(Guid userSessionId)
        {
            var xdoToolPath = _processHelper.GetCommandPath("xdotool");
            // A missing tool yields a warning and null, not an exception, the same result as a
            // window that never appeared.
            if (string.IsNullOrWhiteSpace(xdoToolPath) || !File.Exists(xdoToolPath))
            {
                _logger.LogWarning(TextResources.ConnectorHelpers.XdoToolNotAvailable());

                return null;
            }

            // Up to five attempts with a 1.5 s blocking sleep after each failure; the logged
            // remaining count runs 5 down to 1, and any exception, including parse errors,
            // triggers a retry.
            const int maxTries = 5;
            for (var i = 0; i < maxTries; i++)
            {
                try
                {
                    return GetConnectionWindowInternal(userSessionId, xdoToolPath);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(TextResources.ConnectorHelpers.ErrorSearchingConnectionWindow(ex.Message, maxTries - i));
                    Thread.Sleep(1500);
                }
            }

            return null;
        }

        public bool SearchForWindow(Guid userSessionId)
        {
            var xdoToolPath = _processHelper.GetCommandPath("xdotool");
            // Unlike GetConnectionWindow, a missing tool throws here.
            var process = _processHelper.ExecuteCommand(xdoToolPath, $"search --name {userSessionId}");
            if (process == null)
            {
                throw new InvalidOperationException(TextResources.ConnectorHelpers.XdoToolNotAvailable());
            }

            using (var reader = process.StandardOutput)
            {
                var output = reader.ReadToEnd();
                return !string.IsNullOrWhiteSpace(output);
            }
        }

        private ConnectionWindow GetConnectionWindowInternal(Guid userSessionId, string xdoToolPath)
        {
            var process = _processHelper.ExecuteCommand(
                xdoToolPath,
                $"search --name {userSessionId} getwindowgeometry");
            if (process == null)
            {
                throw new InvalidOperationException(TextResources.ConnectorHelpers.XdoToolNotAvailable());
            }

            // Error output is only logged, not treated as failure; the stream is read and disposed
            // before standard output.
            var errorOutput = ReadFromStream(process.StandardError);
            if (!string.IsNullOrWhiteSpace(errorOutput))
            {
                _logger.LogWarning(TextResources.ConnectorHelpers.XdoToolError(errorOutput));
            }
            var output = ReadFromStream(process.StandardOutput);
            if (string.IsNullOrWhiteSpace(output))
            {
                throw new InvalidOperationException(TextResources.ConnectorHelpers.XdoToolNoWindowFound());
            }

            // Parsing expects lines like "Window 12345", "  Position: 10,20 (screen: 0)", "
            // Geometry: 800x600", so the third line gives width 800 and height 600; with several
            // matches only the first block is read, and short output throws into the retry loop.
            var outputParts = output.Split('\n');
            var geometry = outputParts[2];
            if (string.IsNullOrWhiteSpace(geometry))
            {
                throw new InvalidOperationException(TextResources.ConnectorHelpers.XdoToolNoWindowGeometryFound());
            }
            var wh = geometry.Split(':')[1].Trim().Split('x');
            var width = int.Parse(wh[0]);
            var height = int.Parse(wh[1]);

            return new ConnectionWindow
            {
                IsOpened = true,
                UserSessionId = userSessionId,
                Win32Handle = (IntPtr)int.Parse(outputParts[0].Split(' ')[1]),
                WindowType = WindowTypes.Win32Window,
                WindowHeight = height,
                WindowWidth = width
            };
        }

        private static string ReadFromStream(TextReader reader)
        {
            using (reader)
            {
                return reader.ReadToEnd();
            }
        }
    }
}
