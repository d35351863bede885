using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Launcher.Console;
using Launcher.Resources;
using Launcher.Services.Shutdown;
using Xunit;

namespace Launcher.Tests.Support
{
    /// <summary>
    /// One launcher for all the job tests, run as Program runs it (appsettings.json and environment overrides) against the
    /// appliance stand-in, the client stand-ins and Debian's xrdp; its shutdown service is process-wide, so it runs once.
    /// </summary>
    public class LauncherFixture : IAsyncLifetime
    {
        public const string Name = "test-launcher";
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs"));
        private static readonly string LogFolder = Path.Combine(Path.GetTempPath(), "SeldaFen", "Logs");
        private static string _logFile;
        private Task _run;
        private Exception _error;

        public async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("ServerUrl", ApplianceHost.Url.ToString().TrimEnd('/'));
            Environment.SetEnvironmentVariable("Settings__LauncherSecret", ApplianceHost.Secret);
            Environment.SetEnvironmentVariable("Settings__LauncherName", Name);
            Environment.SetEnvironmentVariable("ConnectorSettings__ReceiverPath", Path.Combine(Stubs, "wfica"));
            Environment.SetEnvironmentVariable("PATH", Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            _run = new LinuxLauncherRunner().Run(ex => _error = ex);

            // A request reaches the launcher once its hub connection is up: until then, ask again.
            for (var probe = 1; ; probe++)
            {
                var userSessionId = await Request("custom", "localhost", new { commandLine = "/bin/true" });
                try
                {
                    await Until(async () => Events(await Session(userSessionId)).Length > 0, 2);
                    break;
                }
                catch (TimeoutException) when (probe < 30 && !_run.IsCompleted)
                {
                }
            }

            _logFile = new DirectoryInfo(LogFolder).GetFiles("Launcher*.txt").OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
        }

        public async Task DisposeAsync()
        {
            ShutdownService.Instance.Shutdown(false);
            await _run;
            if (_error != null)
            {
                throw _error;
            }
        }

        public static Task<Guid> Request(string connectorType, string target, object parameters, string password = "Passw0rd") =>
            ApplianceHost.RequestSession(new
            {
                connectorType, target, parameters, environment = "test",
                account = new { username = "user1", password, domain = "lab", email = "user1@lab" }
            });

        public static Task<JsonElement> Session(Guid userSessionId) => ApplianceHost.Get($"control/user-sessions/{userSessionId}");

        /// <summary>The user session, once the appliance has it in <paramref name="loginState"/>.</summary>
        public static async Task<JsonElement> WhenIn(Guid userSessionId, string loginState)
        {
            var session = default(JsonElement);
            await Until(async () => (session = await Session(userSessionId)).GetProperty("loginState").GetString() == loginState);
            return session;
        }

        /// <summary>The events that reached the appliance, in order, each with its extra information.</summary>
        public static string[] Events(JsonElement session) =>
            session.GetProperty("events").EnumerateArray()
                .Select(e => $"{e.GetProperty("event").GetString()} {e.GetProperty("extraInformation").GetString()}".Trim()).ToArray();

        public static string[] Properties(JsonElement session) =>
            session.GetProperty("properties").EnumerateArray()
                .Select(p => $"{p.GetProperty("propertyId").GetString()}={p.GetProperty("value").GetString()}").ToArray();

        /// <summary>The load that the launcher last reported to the appliance.</summary>
        public static async Task<int> Load() =>
            (await ApplianceHost.Get("control/launchers")).EnumerateArray()
            .Single(l => l.GetProperty("name").GetString() == Name).GetProperty("userSessions").GetInt32();

        /// <summary>What the launcher has logged so far.</summary>
        public static string Log()
        {
            using var log = new StreamReader(new FileStream(_logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            return log.ReadToEnd();
        }

        /// <summary>Waits until the launcher logs the user session's connection as successful: the appliance is not told.</summary>
        public static Task Connected(Guid userSessionId)
        {
            var line = $"UserSession {userSessionId} {TextResources.Launcher.ConnectionEventReceived()}, Event Type ConnectionSuccessful";
            return Until(() => Task.FromResult(Log().Contains(line)));
        }

        /// <summary>Closes the user session's X window once the launcher watches it.</summary>
        public static async Task CloseWindow(Guid userSessionId)
        {
            await Connected(userSessionId);
            Run("xdotool", $"search --name {userSessionId} windowkill");
        }

        public static int Run(string fileName, string arguments)
        {
            using var process = Process.Start(new ProcessStartInfo(fileName, arguments) { RedirectStandardOutput = true });
            process.WaitForExit();
            return process.ExitCode;
        }

        public static async Task Until(Func<Task<bool>> condition, int seconds = 30)
        {
            for (var stopwatch = Stopwatch.StartNew(); stopwatch.Elapsed.TotalSeconds < seconds; await Task.Delay(100))
            {
                if (await condition())
                {
                    return;
                }
            }

            throw new TimeoutException("The condition was not met in time");
        }
    }

    [CollectionDefinition(nameof(LauncherCollection))]
    public class LauncherCollection : ICollectionFixture<LauncherFixture>
    {
    }
}
