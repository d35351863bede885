/*
 * Wraps HttpWebRequest's two steps; writing the POST body must come before getting the response.
 */
using System.Net;
using System.Threading.Tasks;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Helpers.Interfaces
{
    public interface IWebRequestHelper
    {
        Task<HttpWebResponse> GetResponse(HttpWebRequest request);

        Task WritePostData(HttpWebRequest webRequest, byte[] data);
    }
}
