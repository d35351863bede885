/*
 * Contract for turning response text into typed data: form fields and protocols as string
 * dictionaries, ICA data, resource lists, a service token, and an auth header parsed from a header
 * string.
 */
using System.Collections.Generic;
using Connectors.StoreFront.Helpers.StoreFrontApi.Entities;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Helpers.Interfaces
{
    public interface IDataParser
    {
        Dictionary<string, string> ParseForms(string xmlData);

        ICAXmlData ParseICA(string xmlData);

        List<AvailableResource> ParseResources(string xmlData);

        ServiceToken ParseToken(string xmlData);

        Dictionary<string, string> ParseProtocols(string xmlData);

        AuthHeader ParseAuthHeader(string wwwHeader);
    }
}
