/*
 * Steps through a NetScaler gateway logon and then the StoreFront store it redirects to, sharing
 * one HttpClient whose cookie container carries the session between calls. Order matters:
 * GetLoginPageFields gives the form that Login posts, SetIca turns the login result into the
 * store's base URL, and ReadConfiguration, Authenticate, GetResource and DownloadIcaFile all
 * resolve paths against that base, so they need a successful SetIca first. Every request goes
 * through Send, which logs method, URL and status and returns the body with a success flag. A
 * non-success status leads to null or false rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Connectors.Contracts.Settings;
using Connectors.NetScaler.Helpers.Extensions;
using Connectors.NetScaler.Helpers.Values;
using Microsoft.Extensions.Logging;
using ICredentials = Connectors.Contracts.Settings.ICredentials;

namespace Connectors.NetScaler.Helpers
{
    /// <summary>
    /// Walks a NetScaler gateway's forms logon and the StoreFront "Receiver for Web" site behind it as a browser would,
    /// with one cookie container, for one account.
    /// </summary>
    public class BrowserEmulator : IBrowserEmulator
    {
        private const string GatewayAuthMethodsPath = "/cgi/GetAuthMethods";
        /// <summary>
        /// Authenticate prefers the method with this name and otherwise takes the first one listed.
        /// </summary>
        private const string GatewayAuthMethodName = "CitrixAGBasic";

        private readonly Uri _target;
        private readonly ICredentials _credentials;
        private readonly ILogger _logger;
        private readonly HttpClient _httpClient;

        private Uri _storeWebUrl;

        public BrowserEmulator(string target, ICredentials credentials, ILogger<BrowserEmulator> logger)
        {
            _target = new Uri(target ?? throw new ArgumentNullException(nameof(target)));
            _credentials = credentials ?? throw new ArgumentNullException(nameof(credentials));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // Redirects are not followed, so each parse method sees the body of the first
            // response. The single cookie container keeps both gateway and store cookies for every
            // later call.
            _httpClient = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false });
        }

        public LoginPageFields GetLoginPageFields()
        {
            // The requirements path is read from this response and resolved against the target. A
            // failed status at either step ends with null.
            var authMethods = Send(HttpMethod.Post, new Uri(_target, GatewayAuthMethodsPath));
            if (!authMethods.Success)
            {
                return null;
            }

            var requirements = Send(HttpMethod.Post, new Uri(_target, authMethods.ParseRequirementsPath()));
            if (!requirements.Success)
            {
                return null;
            }

            try
            {
                // A login page that the parser cannot read raises ArgumentException, which is
                // logged as a warning and turned into null.
                return requirements.ParseLoginPageFields();
            }
            catch (ArgumentException ex)
            {
                _logger.LogWithConnectorName(ex.Message, LogLevel.Warning);
                return null;
            }
        }

        public LoginResult Login(LoginPageFields loginPageFields)
        {
            // Posts the account under the field names the page advertised, with a fixed button
            // value and an empty StateContext. If two advertised names were equal, the dictionary
            // initializer would throw ArgumentException.
            var response = Send(HttpMethod.Post, new Uri(_target, loginPageFields.AuthenticationRoute), new Dictionary<string, string>
            {
                { loginPageFields.UsernameField, _credentials.Username },
                { loginPageFields.PasswordField, _credentials.Password },
                { loginPageFields.LoginButton, "Log On" },
                { "StateContext", string.Empty }
            });

            // A failed status gives LoginResult(false, false) without parsing the body.
            return response.Success ? response.ParseLoginResult() : new LoginResult(false, false);
        }

        public bool SetIca(LoginResult loginResult)
        {
            var redirectUrl = loginResult.PostBackEndPoint;
            // When more information is needed, the ICA client choice is posted once under the id
            // the gateway gave. A failed status, an unsuccessful result or another request for
            // more information returns false.
            if (loginResult.MoreInfoNeeded)
            {
                var clientChoice = Send(HttpMethod.Post, new Uri(_target, loginResult.PostBackEndPoint),
                    new Dictionary<string, string> { { loginResult.IcaCredentialId, "ica" } });
                var choiceResult = clientChoice.Success ? clientChoice.ParseLoginResult() : null;
                if (choiceResult == null || !choiceResult.Success || choiceResult.MoreInfoNeeded)
                {
                    return false;
                }

                redirectUrl = choiceResult.PostBackEndPoint;
            }

            // A failed status or a blank store URL returns false and leaves _storeWebUrl as it
            // was.
            var redirect = Send(HttpMethod.Get, new Uri(_target, redirectUrl));
            var storeWebUrl = redirect.Success ? redirect.ParseStoreWebUrlFromXmlResponse() : null;
            if (string.IsNullOrWhiteSpace(storeWebUrl))
            {
                return false;
            }

            // A trailing slash is added so that relative paths keep the last segment. For example,
            // '/x/web' becomes '/x/web/', so Home/Configuration resolves to
            // /x/web/Home/Configuration rather than /x/Home/Configuration.
            _storeWebUrl = new Uri(_target, storeWebUrl.EndsWith("/", StringComparison.Ordinal) ? storeWebUrl : storeWebUrl + "/");
            return true;
        }

        public bool ReadConfiguration()
        {
            // Only the status counts; the body is read and dropped.
            return Send(HttpMethod.Post, new Uri(_storeWebUrl, "Home/Configuration")).Success;
        }

        public bool Authenticate()
        {
            var authMethods = Send(HttpMethod.Post, new Uri(_storeWebUrl, "Authentication/GetAuthMethods"));
            if (!authMethods.Success)
            {
                return false;
            }

            var methods = authMethods.ParseAuthenticationMethods();
            // An empty list, or a chosen method without a URL, returns false.
            var method = methods.FirstOrDefault(m => m.Name == GatewayAuthMethodName) ?? methods.FirstOrDefault();
            if (method?.Url == null)
            {
                return false;
            }

            var logon = Send(HttpMethod.Post, new Uri(_storeWebUrl, method.Url));
            // Needs both a success status and a body that the parser reads as authenticated.
            return logon.Success && logon.ParseAuthenticationResult();
        }

        public IcaResource GetResource(string resourceName)
        {
            var response = Send(HttpMethod.Post, new Uri(_storeWebUrl, "Resources/List"));
            var resources = response.Success ? response.ParseIcaResourcesResponse()?.Resources : null;
            if (resources == null)
            {
                return null;
            }

            // An exact, case-sensitive match wins over a case-insensitive match under the current
            // culture. No match, or a failed list call, gives null.
            return resources.FirstOrDefault(r => r.Name == resourceName)
                ?? resources.FirstOrDefault(r => string.Equals(r.Name, resourceName, StringComparison.CurrentCultureIgnoreCase));
        }

        public string DownloadIcaFile(IcaResource icaResource)
        {
            var status = Send(HttpMethod.Get, new Uri(_storeWebUrl, icaResource.LaunchStatusUrl));
            // The status must read success, in any letter case, before the ICA file is fetched;
            // otherwise the result is null.
            if (!status.Success || !string.Equals(status.ParseIcaLaunchStatus()?.Status, "success", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var icaFile = Send(HttpMethod.Get, new Uri(_storeWebUrl, icaResource.LaunchUrl));
            return icaFile.Success ? icaFile.TextResult : null;
        }

        /// <summary>
        /// The client was built with the one-argument constructor, so disposing it also disposes
        /// the handler and its cookie container.
        /// </summary>
        public void Dispose()
        {
            _httpClient.Dispose();
        }

        private TextResponse Send(HttpMethod method, Uri url, IDictionary<string, string> form = null)
        {
            var request = new HttpRequestMessage(method, url);
            // Every POST carries a form body, which is empty when no form is given; GET requests
            // carry none.
            if (method == HttpMethod.Post)
            {
                request.Content = new FormUrlEncodedContent(form ?? new Dictionary<string, string>());
            }

            // The synchronous Send blocks the calling thread until the body is read.
            // IsSuccessStatusCode covers only 2xx codes, so with redirects off a 3xx answer counts
            // as a failure, yet its body is still returned.
            using (var response = _httpClient.Send(request))
            using (var reader = new StreamReader(response.Content.ReadAsStream()))
            {
                _logger.LogWithConnectorName($"{method} {url}: {(int)response.StatusCode}", LogLevel.Debug);
                return new TextResponse { Success = response.IsSuccessStatusCode, TextResult = reader.ReadToEnd() };
            }
        }
    }
}
