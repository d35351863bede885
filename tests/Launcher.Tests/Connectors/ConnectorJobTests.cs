using System;
using System.IO;
using System.Threading.Tasks;
using Launcher.Resources;
using Launcher.Tests.Support;
using Xunit;
using static Launcher.Tests.Support.LauncherFixture;

namespace Launcher.Tests.Connectors
{
    /// <summary>Each connector type requested from the appliance stand-in, as the launcher serves it, and what reaches the appliance.</summary>
    [Collection(nameof(LauncherCollection))]
    public class ConnectorJobTests
    {
        private static readonly string StoreUrl = new Uri(ApplianceHost.Url, "Citrix/Store").ToString();

        [Fact]
        public async Task CustomRunsTheCommandLineWithTheAccountAndEndsOnItsExitCode()
        {
            // The shell's test command exits 0 only if the launcher replaced {username},
            // {password} and the extra greeting parameter with exactly "user1 Passw0rd hello". The
            // session therefore reaches Ended rather than Failed only when that substitution
            // worked.
            var id = await Request("custom", "localhost",
                new { commandLine = "/bin/sh -c \"test '{username} {password} {greeting}' = 'user1 Passw0rd hello'\"", greeting = "hello" });

            Assert.Equal(new[] { "SessionReceived", "ConnectionEnded" }, Events(await WhenIn(id, "Ended")));
        }

        [Fact]
        public async Task CustomFailsOnAnEmptyCommandLine()
        {
            // A whitespace-only command line is refused by an argument check, and the failure text
            // wraps that exception's message, parameter name included.
            var id = await Request("custom", "localhost", new { commandLine = " " });

            Assert.Equal(new[] { "SessionReceived", $"ConnectionFailed {TextResources.CustomConnector.CommandLineCannotBeBuilt("Value cannot be null or whitespace (Parameter 'commandLineCommand')")}" },
                Events(await WhenIn(id, "Failed")));
        }

        [Fact]
        public async Task HorizonSucceedsWhileTheClientRunsAndEndsWhenItStops()
        {
            var id = await Request("horizon", "https://horizon.lab", new { resource = "Desktop" });
            await Connected(id);
            // Ready at the first check, one check interval after the start.
            Assert.Contains($"[HorizonConnector {id}]: '{TextResources.CommonConnector.ResponseReceived(0.5)}'", Log());
            // The stand-in client, started by the launcher in this process, stays connected as "sleep infinity".
            Run("pkill", $"-P {Environment.ProcessId} -fx \"sleep infinity\"");

            // Killing the client process is all that ends the session here, so ConnectionEnded
            // shows the launcher noticed the process stop.
            Assert.Equal(new[] { "SessionReceived", "ConnectionEnded" }, Events(await WhenIn(id, "Ended")));
        }

        [Fact]
        public async Task HorizonFailsWithWhatTheClientSaysWithoutAServer()
        {
            var id = await Request("horizon", " ", new { resource = "Desktop" });

            Assert.Equal(new[] { "SessionReceived", "ConnectionFailed vmware-view: no server given (--serverURL)" }, Events(await WhenIn(id, "Failed")));
        }

        [Fact]
        public async Task StoreFrontOpensTheDesktopInTheCitrixClientAndEndsWhenItsWindowCloses()
        {
            var id = await Request("storefront", StoreUrl, new { resource = "Desktop", displayConfiguration = "1024x768" });
            // Closing the client's window is what moves the session from connected to Ended.
            await CloseWindow(id);

            var session = await WhenIn(id, "Ended");
            Assert.Equal(new[] { "SessionReceived", "ConnectionEnded" }, Events(session));
            // Opening a desktop makes the launcher post one property, whose value matches
            // RemoteConnectionTypes.CitrixDesktopSession.
            Assert.Equal(new[] { "RemoteSessionType=CitrixDesktopSession" }, Properties(session));
        }

        [Fact]
        public async Task StoreFrontReportsWrongCredentials()
        {
            // With "wrong" as the last argument the store refuses the logon, and the failure text
            // is the connector's own wrong-credentials message rather than a raw HTTP error.
            var id = await Request("storefront", StoreUrl, new { resource = "Desktop", displayConfiguration = "1024x768" }, "wrong");

            Assert.Equal(new[] { "SessionReceived", $"ConnectionFailed {TextResources.StoreFrontConnector.WrongCredentials()}" },
                Events(await WhenIn(id, "Failed")));
        }

        [Fact]
        public async Task StoreFrontFailsWithoutAResourceAndLogsWhy()
        {
            var id = await Request("storefront", StoreUrl, new { displayConfiguration = "1024x768" });

            // Without a resource the failure event has no extra information, so the reason is
            // checked only in the launcher's log.
            Assert.Equal(new[] { "SessionReceived", "ConnectionFailed" }, Events(await WhenIn(id, "Failed")));
            // The expected text has no closing quote, so the assertion only checks the log line's
            // start; anything logged after the message is not compared.
            Assert.Contains($"[StoreFrontConnector {id}]: '{TextResources.CommonConnector.ExceptionThrown(TextResources.StoreFrontConnector.RequiredParameterNotSpecified("resource"))}", Log());
        }

        [Fact]
        public async Task NetScalerOpensThePublishedAppThroughTheGatewayAndEndsWhenItsWindowCloses()
        {
            var id = await Request("netscaler", ApplianceHost.Url.ToString(), new { resource = "Notepad", displayConfiguration = "fullscreen" });
            await CloseWindow(id);

            var session = await WhenIn(id, "Ended");
            Assert.Equal(new[] { "SessionReceived", "ConnectionEnded" }, Events(session));
            // A published app yields CitrixPublishedApp, whereas the StoreFront desktop test
            // expects CitrixDesktopSession.
            Assert.Equal(new[] { "RemoteSessionType=CitrixPublishedApp" }, Properties(session));
        }

        [Fact]
        public async Task NetScalerReportsWrongCredentials()
        {
            var id = await Request("netscaler", ApplianceHost.Url.ToString(), new { resource = "Notepad", displayConfiguration = "fullscreen" }, "wrong");

            Assert.Equal(new[] { "SessionReceived", $"ConnectionFailed {TextResources.NetScalerConnector.WrongCredentials()}" },
                Events(await WhenIn(id, "Failed")));
        }

        [Theory]
        [InlineData(null, 0)]
        [InlineData("TRACE", 10)] // The client logs all along a 10 s session, more than a pipe holds.
        public async Task RdpConnectsToTheRdpServerAndEndsWhenTheClientExits(string clientLogLevel, int sessionSeconds)
        {
            // The launcher starts the client from this process, so the client inherits this log
            // level. With TRACE and a 10 s wait, the client writes more than a pipe buffers, and
            // the session must still end normally.
            Environment.SetEnvironmentVariable("WLOG_LEVEL", clientLogLevel);
            try
            {
                var id = await Request("rdp", "127.0.0.1", new { displayConfiguration = "fullscreen", suppressCertWarn = "true" });
                await Connected(id);
                await Task.Delay(TimeSpan.FromSeconds(sessionSeconds));
                await CloseWindow(id);

                Assert.Equal(new[] { "SessionReceived", "ConnectionEnded" }, Events(await WhenIn(id, "Ended")));
            }
            finally
            {
                // Cleared even when an assertion fails, so later tests in the collection never
                // start their clients with TRACE logging.
                Environment.SetEnvironmentVariable("WLOG_LEVEL", null);
            }
        }

        [Fact]
        public async Task RdpWritesTheRdpFileForAResolutionARemoteAppAndAGateway()
        {
            // The "rds" type goes through the same RDP file writer: the resource has a space in
            // it, and the gateway points at port 1, where nothing listens.
            var id = await Request("rds", "127.0.0.1", new { displayConfiguration = "1024x768", resource = "My App", gateway = "127.0.0.1:1" });
            // The file name is the session id and the host joined by a dash, under LoginPI/RDS in
            // the temp folder, e.g. "<id>-127.0.0.1.rdp".
            var rdpFile = Path.Combine(Path.GetTempPath(), "LoginPI", "RDS", $"{id}-127.0.0.1.rdp");
            await Until(() => Task.FromResult(File.Exists(rdpFile)));

            var content = File.ReadAllText(rdpFile);
            // A 1024x768 resolution gives windowed mode, screen mode id 1, plus an explicit width
            // and height. A fullscreen setting would not produce these lines.
            Assert.Contains("screen mode id:i:1\ndesktopwidth:i:1024\ndesktopheight:i:768", content);
            Assert.Contains("full address:s:127.0.0.1\nusername:s:user1\ndomain:s:lab", content);
            // The space in "My App" becomes an underscore, and the program name gets a "||"
            // prefix.
            Assert.Contains("remoteapplicationprogram:s:||My_App", content);
            Assert.Contains("gatewayhostname:s:127.0.0.1:1", content);
            // No leftover brace shows that every template placeholder in the file was replaced.
            Assert.DoesNotContain("{", content);

            // The client waits on the closed gateway: the abort stops it.
            await ApplianceHost.Client.PostAsync(new Uri(ApplianceHost.Url, $"control/user-sessions/{id}/abort"), null);
            // pgrep exits non-zero once no process command line contains /t: with this session id,
            // so this waits until the abort has stopped the client.
            await Until(() => Task.FromResult(Run("pgrep", $"-f /t:{id}") != 0));
        }

        [Fact]
        public async Task RdpReportsTheClientsFailureAgainstAClosedPort()
        {
            // Port 1 is closed, so the client fails, and its own "connection transport error" text
            // is wrapped in the connector's connection-failed message.
            var id = await Request("rdp", "127.0.0.1:1", new { displayConfiguration = "fullscreen" });

            Assert.Equal(new[] { "SessionReceived", $"ConnectionFailed {TextResources.RdsConnector.ConnectionFailed("connection transport error")}" },
                Events(await WhenIn(id, "Failed")));
        }
    }
}
