/*
 * Talks to a resource web service: it lists the resources a user can see, gets launch content for
 * one of them, and starts a local client with that content. GetResources sends an anonymous
 * request first. A 401 reply starts the token exchange: GetToken parses the WWW-Authenticate
 * header, records the service, and posts a token request. That may recurse for a temporary token,
 * or go through SendProtocolResponse, which fills in a credentials form. Each token is stored in
 * the token repository. GetICAContent later finds that token again, through the service repository
 * and the resource URL, so it only sends an authenticated launch request after GetResources has
 * stored one for the same URL. Initialize should come first, since timeouts, credentials and the
 * protocol choice all come from _settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Connectors.Helpers;
using Connectors.StoreFront.Helpers.Extensions;
using Connectors.StoreFront.Helpers.PlatformSpecific;
using Connectors.StoreFront.Helpers.Settings;
using Connectors.StoreFront.Helpers.StoreFrontApi.Entities;
using Connectors.StoreFront.Helpers.StoreFrontApi.Helpers;
using Connectors.StoreFront.Helpers.StoreFrontApi.Helpers.Interfaces;
using Connectors.StoreFront.Helpers.StoreFrontApi.Interfaces;
using Connectors.StoreFront.Helpers.StoreFrontApi.Repositories.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;
// ReSharper disable PossibleNullReferenceException
// ReSharper disable AssignNullToNotNullAttribute

namespace Connectors.StoreFront.Helpers.StoreFrontApi
{
    public class StoreFrontApi : IStoreFrontApi
    {
        private readonly IErrorHandler _errorHandler;
        private readonly ILogger _logger;
        private readonly IWebHelper _webHelper;
        private readonly IDataParser _dataParser;
        private readonly ISerializer _serializer;
        private readonly ITokenRepository _tokenRepository;
        private readonly IServiceRepository _serviceRepository;
        private readonly IFileHelper _fileHelper;
        private readonly IPlatformStoreFrontHelper _platformStoreFrontHelper;
        /// <summary>
        /// Holds default settings until Initialize replaces them; it is the only field that is not
        /// readonly.
        /// </summary>
        private StoreFrontSettings _settings;

        public StoreFrontApi(IErrorHandler errorHandler,
                             ILogger<StoreFrontApi> logger,
                             IWebHelper webHelper,
                             ITokenRepository tokenRepository,
                             IServiceRepository serviceRepository,
                             IDataParser dataParser,
                             ISerializer serializer,
                             IFileHelper fileHelper,
                             IPlatformStoreFrontHelper platformStoreFrontHelper)
        {
            _errorHandler = errorHandler ?? throw new ArgumentNullException(nameof(errorHandler));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _webHelper = webHelper ?? throw new ArgumentNullException(nameof(webHelper));
            _tokenRepository = tokenRepository ?? throw new ArgumentNullException(nameof(tokenRepository));
            _serviceRepository = serviceRepository ?? throw new ArgumentNullException(nameof(serviceRepository));
            _dataParser = dataParser ?? throw new ArgumentNullException(nameof(dataParser));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            _fileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));
            _platformStoreFrontHelper = platformStoreFrontHelper ?? throw new ArgumentNullException(nameof(platformStoreFrontHelper));
            _settings = new StoreFrontSettings();
            // This is a process-wide ServicePointManager setting, so it applies to every
            // connection made through it in the process, not just this class's, and it is set
            // again each time an instance is built.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// The reference is stored as given, so later changes to the caller's settings object are
        /// seen by every request that reads _settings.
        /// </summary>
        public void Initialize(StoreFrontSettings settings) =>
            _settings = settings;

        public async Task<List<AvailableResource>> GetResources(Uri url)
        {
            var resUrl = GetResourceUrl(url);
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.ConnectingToResource(resUrl), LogLevel.Information);
            // The first attempt carries no token, so a server that allows anonymous access answers
            // 200 at once and no token exchange happens.
            var response = await _webHelper.SendRequestGet(resUrl, _settings.Timeout);
            // Only one retry is made: if the request with the token still fails, the status check
            // below throws.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.UnauthorizedResponse(), LogLevel.Information);

                // Retrieve the token
                var token = await GetToken(response);
                if (token == null)
                {
                    _logger.LogWithConnectorName("Error authenticating: " + TextResources.StoreFrontConnector.ErrorAuthenticating(), LogLevel.Critical);
                    // The error handler returns an exception and this method throws it, so the
                    // code after this block runs only with a non-null token.
                    throw _errorHandler.ThrowNoRequiredData("authentication token");
                }
                // In case we need to add token to the logs, we don't want to send full token by any chance, so we just cut it to 10 symbols
                var shortToken = token.Substring(0, Math.Min(token.Length, 10));
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.GetResourcesRetry(shortToken), LogLevel.Information);
                // The retry differs from the first request by the token and by an explicit
                // resources content type.
                response = await _webHelper.SendRequestGet(resUrl, _settings.Timeout, ContentType.AppResources, token);
            }
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw _errorHandler.ThrowHttpError((int)response.StatusCode);
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.ReadingResourceData(), LogLevel.Information);
            var resourcesData = _webHelper.ReadDataFromStream(response);

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.ParsingResourceData(), LogLevel.Information);
            var resources = _dataParser.ParseResources(resourcesData);
            foreach (var resource in resources)
            {
                var resourceInfo = $"{resource.Title} {resource.StoreWebTitle} {resource.ICAAddress} {resource.Id} RemoteSessionType: {resource.RemoteSessionType}";
                _logger.LogTrace(TextResources.StoreFrontConnector.FoundResource(resourceInfo));
            }
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.FinishedParsingResourceData(resources.Count), LogLevel.Information);
            return resources;
        }

        /// <summary>
        /// Turns a 401 response into a token. The auth header is parsed and registered, then a
        /// token request is posted to the header's Location. A 401 there recurses to get a
        /// temporary token and reposts with it. A 300 (Ambiguous) there means the body lists the
        /// login protocols to use. Any other status throws.
        /// </summary>
        private async Task<string> GetToken(WebResponse urlResponse)
        {
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.GetToken(), LogLevel.Information);
            var data = urlResponse.Headers["WWW-Authenticate"];
            if (string.IsNullOrEmpty(data))
            {
                throw _errorHandler.ThrowDataWasNotFound("WWW-Authenticate header", "GetToken response");
            }

            var authHeader = _dataParser.ParseAuthHeader(data);
            if (authHeader == null)
            {
                throw _errorHandler.ThrowNoRequiredData("Authentication data");
            }

            // Registering here is what lets GetAuthToken map the resource URL back to this realm
            // during launch.
            _serviceRepository.Add(authHeader, urlResponse.ResponseUri);
            // The requested token lifetime is one hour (TimeSpan 1 h, 0 min, 0 s).
            var formData = _serializer.GenerateTokenXml(authHeader.Realm, authHeader.ServiceRootHint, authHeader.ReqTokenTemplate, new TimeSpan(1, 0, 0));
            var response = await _webHelper.SendRequestPost(authHeader.Location, formData, _settings.Timeout, contentType: ContentType.AppRequestToken);

            if (response == null)
            {
                throw _errorHandler.ThrowNoRequiredData("token response");
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.UnauthorizedGettingToken(), LogLevel.Information);
                // The recursion runs on the token endpoint's own 401 response, so that endpoint's
                // WWW-Authenticate header decides which service gives the temporary token.
                var tempToken = await GetToken(response);
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.TempTokenCreated(), LogLevel.Information);
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.GetTokenByTempToken(), LogLevel.Information);
                response = await _webHelper.SendRequestPost(authHeader.Location, formData, _settings.Timeout, tempToken, ContentType.AppRequestToken);

                if (response == null)
                {
                    throw _errorHandler.ThrowNoRequiredData("token response");
                }

                // The token from this branch is stored as well, so launches can find it by its
                // service name.
                var tokenData = _webHelper.ReadDataFromStream(response);
                var serviceToken = _dataParser.ParseToken(tokenData);
                _tokenRepository.Add(serviceToken);
                return serviceToken.Token;
            }
            // HttpStatusCode.Ambiguous is 300 Multiple Choices; only that status leads on to
            // protocol selection.
            if (response.StatusCode != HttpStatusCode.Ambiguous)
            {
                throw _errorHandler.ThrowWebError($"GetToken status code = '{response.StatusCode}'");
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.ReadingProtocolData(), LogLevel.Information);
            var protocolsData = _webHelper.ReadDataFromStream(response);

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.ParsingProtocolData(), LogLevel.Information);
            var protocols = _dataParser.ParseProtocols(protocolsData);

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.AvailableProtocols(protocols.Count), LogLevel.Information);
            // The same token request XML is sent to the chosen protocol's URL.
            return await SendProtocolResponse(protocols, formData);
        }

        /// <summary>
        /// Follows a forms login. It posts the token request to the chosen protocol URL and expects
        /// a forms description. It then fills in credentials from settings and posts the
        /// URL-encoded form to the PostBack address. The reply must have the request-token-response
        /// content type; only then is the token parsed, stored and returned.
        /// </summary>
        private async Task<string> SendProtocolResponse(Dictionary<string, string> protocols, byte[] data)
        {
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.SendingProtocolResponse(), LogLevel.Information);
            var activeProtocol = GetActiveProtocol(protocols);
            // The key always exists, because GetActiveProtocol returns either a key it checked or
            // a key taken from this dictionary.
            var url = protocols[activeProtocol];
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.TokenInfo(activeProtocol, url), LogLevel.Information);
            var response = await _webHelper.SendRequestPost(url, data, _settings.Timeout, contentType: ContentType.AppRequestToken);

            if (response == null)
            {
                throw _errorHandler.ThrowNoRequiredData(TextResources.StoreFrontConnector.WebResponseByActiveProtocol());
            }
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw _errorHandler.ThrowWebError(TextResources.StoreFrontConnector.BadStatusCode(response.StatusCode));
            }

            var contentType = response.ContentType;
            // StartsWith is used so that content types carrying parameters such as a charset still
            // match.
            if (!contentType.StartsWith(ContentType.AppAuthResponse))
            {
                throw _errorHandler.ThrowUnknownValue(contentType, "expected contentType value");
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.StartReadingData(), LogLevel.Information);
            var responseUri = response.ResponseUri;
            var formsXml = _webHelper.ReadDataFromStream(response);
            var formsData = _dataParser.ParseForms(formsXml);
            if (!formsData.TryGetValue("PostBack", out var postBackVal))
            {
                throw _errorHandler.ThrowDataWasNotFound("PostBack", "forms data");
            }

            // Credentials are merged into the parsed form before it is serialized, so the fields
            // from settings replace the server's defaults.
            AddCredentialsFromSettings(formsData);
            var formData = ConstructFormData(formsData);
            // The parameter is reused: from here on it holds the form body, not the token request
            // XML.
            data = Encoding.UTF8.GetBytes(formData);

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.Authenticating(), LogLevel.Information);
            var serverUrl = responseUri.AbsoluteUri.Replace(responseUri.AbsolutePath, "");
            var authenticationResponse = await _webHelper.SendRequestPost(serverUrl + postBackVal, data, _settings.Timeout, contentType: ContentType.AppForm);

            if (authenticationResponse == null)
            {
                throw _errorHandler.ThrowNoRequiredData("authentication response");
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.AuthenticationResponseReceived(), LogLevel.Information);
            var authenticationContentType = authenticationResponse.ContentType;
            // Getting the forms content type back means the server showed the login form again,
            // which is treated as rejected credentials.
            if (authenticationContentType.StartsWith(ContentType.AppAuthResponse))
            {
                var message = TextResources.StoreFrontConnector.AuthenticationFailed();
                _logger.LogWithConnectorName(message, LogLevel.Critical);
                throw _errorHandler.ThrowAuthenticationError(message);
            }

            if (!authenticationContentType.StartsWith(ContentType.AppRequestTokenResponse))
            {
                throw _errorHandler.ThrowUnknownValue(authenticationContentType, "authentication response. Expected: 'application/vnd.citrix.requesttokenresponse+xml'");
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.AuthenticationSucceeded(), LogLevel.Information);
            var tokenData = _webHelper.ReadDataFromStream(authenticationResponse);
            var serviceToken = _dataParser.ParseToken(tokenData);
            _tokenRepository.Add(serviceToken);
            return serviceToken.Token;
        }

        public async Task<string> GetICAContent(string icaAddress, Uri url)
        {
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.PreparingToRequestIca(), LogLevel.Information);
            var icaContent = await DownloadContent(icaAddress, url);

            // Null here means all three download attempts ended without success.
            if (icaContent == null)
            {
                throw _errorHandler.ThrowNoRequiredData("ICA content data");
            }

            return icaContent;
        }

        /// <summary>
        /// Builds the launch XML once and posts it up to three times, fetching a fresh token for
        /// each try. A null token sends the request without one. Success returns the content at
        /// once. Retry switches to the server's RetryUrl and waits RetryTimeout seconds; for
        /// example, 5 gives a 5000 ms delay. Any other status waits 3 s. After the third try it
        /// returns null.
        /// </summary>
        private async Task<string> DownloadContent(string icaAddress, Uri url)
        {
            var data = _serializer.GenerateICAXml(_settings);
            if (data == null)
            {
                throw _errorHandler.ThrowNoRequiredData("ica xml serialized data");
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.IcaDataGenerated(data.Length), LogLevel.Information);

            int trialCount = 1;

            while (trialCount <= 3)
            {
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.GettingIcaContent(trialCount), LogLevel.Information);
                var token = GetAuthToken(url);
                var response = await _webHelper.SendRequestPost(icaAddress, data, _settings.Timeout, token, ContentType.AppLaunchParams, ContentType.AppLaunchData);

                if (response == null)
                {
                    throw _errorHandler.ThrowWebError(TextResources.StoreFrontConnector.CantGetIcaResponse());
                }

                var icaXmlData = GetIcaXmlData(response);
                switch (icaXmlData.Status)
                {
                    case ICAStatus.Success:
                        _logger.LogWithConnectorName(TextResources.StoreFrontConnector.IcaContentReceived(), LogLevel.Information);
                        return icaXmlData.ICAContent;
                    case ICAStatus.Retry:
                        // Later tries post to the retry address, not the original one.
                        icaAddress = icaXmlData.RetryUrl;
                        _logger.LogWithConnectorName(TextResources.StoreFrontConnector.IcaRetryReceived(icaXmlData.RetryTimeout), LogLevel.Information);
                        await Task.Delay(icaXmlData.RetryTimeout * 1000);
                        break;
                    default:
                        _logger.LogWithConnectorName(TextResources.StoreFrontConnector.IcaFailedReceived(icaXmlData.Status), LogLevel.Warning);
                        await Task.Delay(3000);
                        break;
                }

                trialCount++;
            }

            return null;
        }


        private ICAXmlData GetIcaXmlData(HttpWebResponse icaResponse)
        {
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.IcaContentResponseReceived(), LogLevel.Information);
            if (icaResponse.StatusCode != HttpStatusCode.OK)
            {
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.IcaHttpResponseInfo(icaResponse.StatusCode, icaResponse.StatusDescription), LogLevel.Information);
                // A non-200 status does not throw; it returns an empty ICAXmlData and leaves the
                // retry decision to the caller's status switch.
                return new ICAXmlData();
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.ReadingIcaFromStream(), LogLevel.Information);
            var icaXml = _webHelper.ReadDataFromStream(icaResponse);
            // An empty body on a 200 reply is treated as a hard error rather than a retry.
            if (string.IsNullOrEmpty(icaXml))
            {
                throw _errorHandler.ThrowNoRequiredData("ica response data");
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.ParsingIcaXml(), LogLevel.Information);
            var icaXmlData = _dataParser.ParseICA(icaXml);

            if (icaXmlData == null)
            {
                throw _errorHandler.ThrowNoRequiredData("ica deserialized data");
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.FinishedParsingIcaXml(), LogLevel.Information);
            return icaXmlData;
        }

        /// <summary>
        /// Checks that the client exists and writes the content to "&lt;session id&gt;.ica" in the
        /// connector's temp folder. It then starts the client on that file and returns the new
        /// process id.
        /// </summary>
        public int LaunchICA(Guid userSessionId, string icaContent)
        {
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.LaunchingIcaFile(), LogLevel.Information);
            string icaClientPath = _platformStoreFrontHelper.GetIcaClientPath();

            if (!File.Exists(icaClientPath))
            {
                throw _errorHandler.ThrowNoRequiredData("Ica client");
            }

            // File names come from the session id, so a second launch for the same session writes
            // over the earlier file.
            var filename = userSessionId + ".ica";
            var tempFolder = _fileHelper.GetTempFolder(nameof(StoreFront));
            var savedFilepath = SaveICAFile(filename, icaContent, tempFolder);

            var startInfo = new ProcessStartInfo
            {
                FileName = icaClientPath,
                Arguments = $"\"{savedFilepath}\"",
                UseShellExecute = false
            };

            try
            {
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.IcaFileInfo(startInfo.FileName, startInfo.Arguments), LogLevel.Information);
                var icaProcess = new Process {StartInfo = startInfo};
                icaProcess.Start();
                return icaProcess.Id;
            }
            catch (Exception ex)
            {
                // Any failure to start the process is reported as a file I/O error naming the
                // client path.
                throw _errorHandler.ThrowFileIOError(startInfo.FileName, ex.Message);
            }
        }

        private string ConstructFormData(Dictionary<string, string> formData)
        {
            var array = formData.Where(x => !x.Key.EndsWith("postback", StringComparison.InvariantCultureIgnoreCase))
                .Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value))
                .ToArray();
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.FormDataSerialized(array.Length), LogLevel.Information);
            return string.Join("&", array);
        }

        /// <summary>
        /// Looks up the token in two steps: the resource URL finds the realm stored by
        /// ServiceRepository, and the realm finds the token in TokenRepository. A miss at either
        /// step returns null, and the launch request then goes out without a token.
        /// </summary>
        private string GetAuthToken(Uri url)
        {
            var resourceUrl = GetResourceUrl(url);
            // The key matches only if this string equals, ignoring case, a hint or response URI
            // registered during GetToken.
            var service = _serviceRepository.GetValue(resourceUrl.ToString());
            if (service == null)
            {
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.NoServiceForUrl(resourceUrl), LogLevel.Information);
                return null;
            }

            var token = _tokenRepository.GetValue(service);
            if (token == null)
            {
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.NoTokenForUrl(service), LogLevel.Information);
                return null;
            }

            return token;
        }

        private static Uri GetResourceUrl(Uri url) =>
            new Uri(url?.ToString() + "/resources/v2");

        private void AddCredentialsFromSettings(Dictionary<string, string> formsData)
        {
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.StartedAddingCredentials(), LogLevel.Information);
            var domain = _settings.Domain;
            var user = _settings.User;
            var password = _settings.Password;

            if (domain == null 
                && user != null 
                && user.Contains("\\"))
            {
                domain = user.Substring(0, user.IndexOf("\\", StringComparison.Ordinal));
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.ParsedDomain(domain), LogLevel.Information);
            }

            if (user != null && formsData.ContainsKey("username"))
            {
                if (domain != null && !user.Contains("\\"))
                {
                    user = domain + "\\" + user;
                    _logger.LogWithConnectorName(TextResources.StoreFrontConnector.UsernameCombined(user), LogLevel.Information);
                }
                formsData["username"] = user;
            }

            if (password != null && formsData.ContainsKey("password"))
            {
                formsData["password"] = password;
            }

            // Always add converted domain
            if (domain != null)
            {
                formsData["domain"] = domain;
            }
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.CredentialsAdded(), LogLevel.Information);
        }

        /// <summary>
        /// Chooses the login protocol. An empty list throws. A configured protocol must be on
        /// offer, or an error listing the offered ones is thrown. Without one, "ExplicitForms" is
        /// preferred; otherwise the first key is used.
        /// </summary>
        private string GetActiveProtocol(Dictionary<string, string> protocols)
        {
            if (protocols.Count == 0)
            {
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.NoValidProtocolFound(), LogLevel.Critical);
                throw _errorHandler.ThrowNoRequiredData("protocols");
            }

            var protocol = _settings.Protocol;
            var list = string.Join(",", protocols.Keys);

            if (protocol != null)
            {
                if (!protocols.ContainsKey(protocol))
                {
                    throw _errorHandler.ThrowDataWasNotFound(protocol, TextResources.StoreFrontConnector.ListOfConfiguredProtocols(list));
                }

                return protocol;
            }

            if (protocols.ContainsKey("ExplicitForms"))
                return "ExplicitForms";

            return protocols.Keys.First();
        }
        
        private string SaveICAFile(string icaFilename, string content, params string[] folders)
        {
            // Folders check
            string tempFolder = folders.FirstOrDefault(x => !string.IsNullOrEmpty(x)) ?? "";
            //Save file on hard drive
            string path = Path.Combine(tempFolder, icaFilename);
            try
            {
                if (!Directory.Exists(tempFolder))
                    Directory.CreateDirectory(tempFolder);

                // WriteAllText replaces any existing file at the path.
                File.WriteAllText(path, content);
            }
            catch (Exception ex)
            {
                _logger.LogWithConnectorName(ex.Message, LogLevel.Error);
                // Errors from creating the folder or writing the file are logged, then rethrown as
                // a file I/O error that names the target path.
                throw _errorHandler.ThrowFileIOError(ex.Message, "saving *.ica file to " + path);
            }
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.SuccessfullySaved("*.ica", path), LogLevel.Information);
            return path;
        }
    }
}
