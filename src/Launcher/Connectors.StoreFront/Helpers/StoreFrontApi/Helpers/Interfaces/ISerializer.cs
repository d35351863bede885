/*
 * Contract producing request bodies as byte arrays: ICA XML from settings, and token XML with a
 * lifetime.
 */
using System;
using Connectors.StoreFront.Helpers.Settings;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Helpers.Interfaces
{
    public interface ISerializer
    {
        byte[] GenerateICAXml(StoreFrontSettings settings);

        byte[] GenerateTokenXml(string service, string serviceUrl, string tokenTemplate, TimeSpan lifetime);
    }
}
