/*
 * Contract for HTTP calls: a GET by Uri and a POST of raw bytes, each with a timeout and an
 * optional token and Accept value, plus reading a response body as text.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Helpers.Interfaces
{
    public interface IWebHelper
    {
        string ReadDataFromStream(WebResponse response);

        Task<HttpWebResponse> SendRequestGet(Uri url, int timeout, string accept = null, string token = null);

        Task<HttpWebResponse> SendRequestPost(string url, byte[] data, int timeout, string tmpToken = null, string contentType = ContentType.AppRequestToken, string accept = null);
    }
}
