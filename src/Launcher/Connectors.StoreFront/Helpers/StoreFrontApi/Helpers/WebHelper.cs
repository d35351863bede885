using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Connectors.StoreFront.Helpers.Extensions;
using Connectors.StoreFront.Helpers.StoreFrontApi.Helpers.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Helpers
{
    /// <summary>
    /// Class handles web requests.
    /// </summary>
    public class WebHelper : IWebHelper
    {
        /// <summary>
        /// Handler for errors.
        /// </summary>
        private readonly IErrorHandler _errorHandler;

        /// <summary>
        /// Handler for web requests.
        /// </summary>
        private readonly IWebRequestHelper _webRequestHelper;

        /// <summary>
        /// Web response cookies.
        /// </summary>
        private readonly CookieContainer _cookieContainer;

        /// <summary>
        /// Logger.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebHelper"/> class.
        /// </summary>
        /// <param name="errorHandler">Handler for errors.</param>
        /// <param name="logger">Logger.</param>
        /// <param name="webRequestHelper">Handler for web requests.</param>
        public WebHelper(IErrorHandler errorHandler, ILogger<WebHelper> logger, IWebRequestHelper webRequestHelper)
        {
            this._errorHandler = errorHandler ?? throw new ArgumentNullException(nameof(errorHandler));
            this._webRequestHelper = webRequestHelper ?? throw new ArgumentNullException(nameof(webRequestHelper));
            // One container is shared by every request from this instance, so cookies set during
            // authentication are sent on later calls.
            this._cookieContainer = new CookieContainer();
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Reads all data from stream.
        /// </summary>
        /// <param name="response">Web response.</param>
        /// <returns>String data.</returns>
        /// <exception cref="StoreFrontConnectorException">Throw if data from stream is empty.</exception>
        public string ReadDataFromStream(WebResponse response)
        {
            try
            {
                var responseStream = response.GetResponseStream();
                if (responseStream == null)
                {
                    throw _errorHandler.ThrowNoRequiredData(TextResources.StoreFrontConnector.ResponseStream());
                }

                var enc = Encoding.GetEncoding("UTF-8");
                using (var responseReader = new StreamReader(responseStream, enc))
                {
                    var result = responseReader.ReadToEnd();
                    _logger.LogWithConnectorName(TextResources.StoreFrontConnector.ResponseRead(result.Length), LogLevel.Information);
                    return result;
                }
            }
            catch (Exception ex)
            {
                _logger.LogWithConnectorName(ex.Message, LogLevel.Error);
                throw _errorHandler.ThrowWebError(TextResources.StoreFrontConnector.CantReadResponse());
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// Sends GET request to url.
        /// </summary>
        /// <param name="url">Valid service url.</param>
        /// <param name="timeout">Operation timeout in milliseconds.</param>
        /// <param name="accept">Accept header.</param>
        /// <param name="token">Auth token.</param>
        /// <returns>HTTP response.</returns>
        public async Task<HttpWebResponse> SendRequestGet(Uri url, int timeout, string accept = null, string token = null)
        {
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.SendingGetRequest(url), LogLevel.Information);
            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.CookieContainer = _cookieContainer;
                webRequest.Method = "GET";
                // The limit applies to the shared service point for this host, not just to this
                // request.
                webRequest.ServicePoint.ConnectionLimit = 200;
                // The same millisecond value bounds both the wait for a response and each stream
                // read or write.
                webRequest.Timeout = timeout;
                webRequest.ReadWriteTimeout = timeout;
                // Only certificates with no policy errors are accepted.
                webRequest.ServerCertificateValidationCallback = CertificateValidator;

                if (accept != null)
                {
                    webRequest.Accept = accept;
                }

                if (token != null)
                {
                    // The token is sent with the CitrixAuth scheme prefix.
                    webRequest.Headers.Add("Authorization", "CitrixAuth " + token);
                }

                var httpWebResponse = await _webRequestHelper.GetResponse(webRequest);
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.ResponseReceived(url), LogLevel.Information);
                return httpWebResponse;
            }
            catch (WebException webException)
            {
                // web exception ... but we still can get valid response for 401 Unauthorized and other responses
                if (!(webException.Response is HttpWebResponse response))
                {
                    _logger.LogWithConnectorName(webException.Message, LogLevel.Critical);
                    throw _errorHandler.ThrowWebError(TextResources.StoreFrontConnector.CantProcessResponse(url, webException.Message));
                }

                _logger.LogWithConnectorName(webException.Message, LogLevel.Information);
                // Error statuses such as 401 still carry headers the caller needs, so they are
                // returned instead of thrown. The caller must check the status code.
                return response;
            }
            catch (Exception e)
            {
                _logger.LogWithConnectorName(e.Message, LogLevel.Error);
                throw _errorHandler.ThrowWebError(TextResources.StoreFrontConnector.CantGetResources(url, e.Message));
            }
        }

        /// <summary>
        /// Sends POST request to url.
        /// </summary>
        /// <param name="url">Valid service url.</param>
        /// <param name="data">Data that will be send to service.</param>
        /// <param name="timeout">Operation timeout in milliseconds.</param>
        /// <param name="tmpToken">The temporary authorization token.</param>
        /// <param name="contentType">Content type.</param>
        /// <param name="accept">Accept header.</param>
        /// <returns>HTTP response.</returns>
        public async Task<HttpWebResponse> SendRequestPost(string url, byte[] data, int timeout, string tmpToken = null, string contentType = ContentType.AppRequestToken, string accept = null)
        {
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.SendingPostRequest(url, data.Length), LogLevel.Information);
            HttpWebRequest webRequest;
            try
            {
                webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.CookieContainer = _cookieContainer;
                webRequest.Method = "POST";
                webRequest.ServicePoint.ConnectionLimit = 200;
                webRequest.Timeout = timeout;
                webRequest.ReadWriteTimeout = timeout;
                webRequest.ContentType = contentType;
                webRequest.ContentLength = data.Length;
                webRequest.Accept = accept ?? "application/vnd.citrix.requesttokenresponse+xml, text/xml, application/vnd.citrix.authenticateresponse-1+xml";
                webRequest.ServerCertificateValidationCallback = CertificateValidator;

                if (tmpToken != null)
                {
                    webRequest.Headers.Add("Authorization", "CitrixAuth " + tmpToken);
                }

                webRequest.Headers.Add("Accept-Language", "EN");

                await _webRequestHelper.WritePostData(webRequest, data);
            }
            catch (Exception ex)
            {
                // error while creating or sending web request
                _logger.LogWithConnectorName(ex.Message + "\t" + ex.StackTrace, LogLevel.Error);
                throw _errorHandler.ThrowWebError(TextResources.StoreFrontConnector.SendingRequestError(ex.Message, url));
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.RequestSent(url), LogLevel.Information);
            try
            {
                var httpWebResponse = await _webRequestHelper.GetResponse(webRequest);
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.ResponseReceived(url), LogLevel.Information);
                return httpWebResponse;
            }
            catch (WebException webException)
            {
                // web exception ... but we still can get valid response for 401 Unauthorized and other responses
                _logger.LogWithConnectorName(webException.Message, LogLevel.Information);
                // As with GET, an error response is returned when one exists. A missing response
                // becomes a web error.
                return webException.Response as HttpWebResponse
                       ?? throw _errorHandler.ThrowWebError(TextResources.StoreFrontConnector.CantProcessResponse(url, webException.Message));
            }
            catch (Exception e)
            {
                _logger.LogWithConnectorName(e.Message, LogLevel.Error);
                // Failures other than WebException return null, so callers must handle a null
                // response.
                return null;
            }
        }

        /// <summary>
        /// Validator for the ssl certificate.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="certificate">The certificate.</param>
        /// <param name="chain">The certificate chain.</param>
        /// <param name="sslPolicyErrors">The Secure Sockets Layer (SSL) policy errors.</param>
        /// <returns>True, if the certificate is valid, otherwise false</returns>
        private static bool CertificateValidator(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
    }
}
