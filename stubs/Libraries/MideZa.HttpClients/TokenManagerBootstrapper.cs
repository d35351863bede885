// Stand-in for MideZa.HttpClients.Authentication (an outside library of the launcher), written from its callers:
// gets the launcher's access token from the appliance (POST /token with the launcher secret) and keeps it
// for the appliance clients and the hub.
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

namespace MideZa.HttpClients.Authentication
{
    public class TokenManagerBootstrapper
    {
        public const string SecretKey = "Settings:LauncherSecret";

        private readonly IConfiguration _configuration;
        private readonly HttpClient _httpClient;

        public string AccessToken { get; private set; }

        public TokenManagerBootstrapper(IConfiguration configuration, HttpClient httpClient)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        }

        public async Task Bootstrap()
        {
            var url = new Uri(ServiceClient.GetServerUrl(_configuration), "token");
            var response = await _httpClient.PostAsJsonAsync(url, new TokenRequest { Secret = _configuration[SecretKey] }, ServiceClient.JsonOptions);
            response.EnsureSuccessStatusCode();
            AccessToken = (await response.Content.ReadFromJsonAsync<TokenResponse>(ServiceClient.JsonOptions)).AccessToken;
        }

        public class TokenRequest
        {
            public string Secret { get; set; }
        }

        public class TokenResponse
        {
            public string AccessToken { get; set; }
        }
    }
}
