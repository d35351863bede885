/*
 * Runs one ApplianceServer for the whole test run on a free loopback port, started lazily the
 * first time Url is read, and gives tests a shared HttpClient plus helpers to request a user
 * session and read JSON from it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using Stubs.Appliance;

namespace Launcher.Tests.Support
{
    /// <summary>One appliance stand-in (with its StoreFront and NetScaler stand-ins) for the whole test run.</summary>
    public static class ApplianceHost
    {
        public const string Secret = "test-secret";
        /// <summary>
        /// Lazy runs Start once, on first access, and every later Url read returns that same
        /// address.
        /// </summary>
        private static readonly Lazy<Uri> Started = new Lazy<Uri>(Start);

        public static Uri Url => Started.Value;

        public static HttpClient Client { get; } = new HttpClient();

        public static async Task<Guid> RequestSession(object settings)
        {
            var response = await Client.PostAsJsonAsync(new Uri(Url, "control/user-sessions"), settings);
            // The created session's id is read from the "id" property of the JSON reply.
            return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetGuid();
        }

        public static async Task<JsonElement> Get(string path) =>
            await Client.GetFromJsonAsync<JsonElement>(new Uri(Url, path));

        private static Uri Start()
        {
            // Binding to port 0 lets the OS pick a free port, which is read and released so the
            // server can listen on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var app = ApplianceServer.Build(new[] { $"--Port={port}", $"--Secret={Secret}" });
            // Blocks until the server is listening, so Url is usable as soon as it returns.
            app.StartAsync().GetAwaiter().GetResult();
            return new Uri($"http://127.0.0.1:{port}/");
        }
    }
}
