// Stand-in for MideZa.HttpClients (an outside library of the launcher), written from its callers:
// JSON calls to the appliance at ServerUrl, with the token that TokenManagerBootstrapper keeps.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MideZa.HttpClients.Authentication;

namespace MideZa.HttpClients
{
    public class ServiceClient
    {
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly HttpClient _httpClient;
        private readonly TokenManagerBootstrapper _tokenManager;
        private readonly ILogger<ServiceClient> _logger;
        private readonly Uri _serverUrl;

        public ServiceClient(IConfiguration configuration, HttpClient httpClient, TokenManagerBootstrapper tokenManager, ILogger<ServiceClient> logger)
        {
            _serverUrl = GetServerUrl(configuration ?? throw new ArgumentNullException(nameof(configuration)));
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _tokenManager = tokenManager ?? throw new ArgumentNullException(nameof(tokenManager));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public static Uri GetServerUrl(IConfiguration configuration)
        {
            var serverUrl = configuration["ServerUrl"] ?? throw new InvalidOperationException("ServerUrl is not configured");
            return new Uri(serverUrl.EndsWith("/", StringComparison.Ordinal) ? serverUrl : serverUrl + "/");
        }

        public async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, new Uri(_serverUrl, path));
            if (_tokenManager.AccessToken != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _tokenManager.AccessToken);
            }

            if (body != null)
            {
                request.Content = JsonContent.Create(body, body.GetType(), options: JsonOptions);
            }

            var response = await _httpClient.SendAsync(request);
            _logger.LogDebug($"{method} {path}: {(int)response.StatusCode}");
            return response;
        }

        /// <summary>The JSON answer of GET <paramref name="path"/>; the default value when the appliance answers 404.</summary>
        public async Task<T> GetAsync<T>(string path)
        {
            var response = await SendAsync(HttpMethod.Get, path);
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return default;
            }

            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<T>(JsonOptions);
        }

        public async Task SendAndEnsureSuccessAsync(HttpMethod method, string path, object body)
        {
            (await SendAsync(method, path, body)).EnsureSuccessStatusCode();
        }
    }
}
