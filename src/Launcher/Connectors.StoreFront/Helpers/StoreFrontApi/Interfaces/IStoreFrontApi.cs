/*
 * Contract for the StoreFront client. Initialize takes the settings, GetResources and
 * GetICAContent query a server Uri, and LaunchICA starts ICA content for a session and returns an
 * int.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Connectors.StoreFront.Helpers.Settings;
using Connectors.StoreFront.Helpers.StoreFrontApi.Entities;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Interfaces
{
    public interface IStoreFrontApi
    {
        void Initialize(StoreFrontSettings settings);

        Task<string> GetICAContent(string icaAddress, Uri url);

        Task<List<AvailableResource>> GetResources(Uri url);

        int LaunchICA(Guid userSessionId, string icaContent);
    }
}
