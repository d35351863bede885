/*
 * Wraps the two network steps of an HttpWebRequest, getting the response and writing the request
 * body, as awaitable calls behind IWebRequestHelper.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Connectors.StoreFront.Helpers.StoreFrontApi.Helpers.Interfaces;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Helpers
{
    public class WebRequestHelper : IWebRequestHelper
    {
        /// <summary>
        /// An error status surfaces as a WebException, which WebHelper catches to read the error
        /// response.
        /// </summary>
        public async Task<HttpWebResponse> GetResponse(HttpWebRequest webRequest) => (HttpWebResponse)await webRequest.GetResponseAsync();

        public async Task WritePostData(HttpWebRequest webRequest, byte[] data)
        {
            // Disposing the stream ends the request body.
            using (var httpDataStream = await webRequest.GetRequestStreamAsync())
            {
                await httpDataStream.WriteAsync(data, 0, data.Length);
            }
        }
    }
}
