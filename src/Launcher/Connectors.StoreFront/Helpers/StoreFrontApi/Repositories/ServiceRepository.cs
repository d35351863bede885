using System;
using System.Collections.Generic;
using Connectors.StoreFront.Helpers.Extensions;
using Connectors.StoreFront.Helpers.StoreFrontApi.Entities;
using Connectors.StoreFront.Helpers.StoreFrontApi.Repositories.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Repositories
{
    /// <summary>
    /// Maps a service id to the auth header that answered for it. Keys ignore case, and a later Add
    /// for the same id replaces the earlier header.
    /// </summary>
    public class ServiceRepository : IServiceRepository, IStringRepository
    {
        private readonly ILogger _logger;
        private readonly Dictionary<string, AuthHeader> _services;

        public ServiceRepository(ILogger<ServiceRepository> logger)
        {
            _services = new Dictionary<string, AuthHeader>(StringComparer.InvariantCultureIgnoreCase);
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public void Add(AuthHeader header, Uri responseUri)
        {
            var serviceRootHint = header.ServiceRootHint;
            SaveService(header, serviceRootHint);
            var absolutePath = responseUri.AbsolutePath;
            var absoluteUri = responseUri.AbsoluteUri;
            // The response URI is also stored as a key when it is related to the root hint. This
            // lets a later lookup by the requested resource URL find the same header.
            if (serviceRootHint.EndsWith(absolutePath, StringComparison.InvariantCultureIgnoreCase) || absoluteUri.StartsWith(serviceRootHint, StringComparison.InvariantCultureIgnoreCase))
            {
                // This skips a second save, and a second log line, when the hint and the URI are
                // the same string.
                if (!string.Equals(serviceRootHint, absoluteUri, StringComparison.InvariantCultureIgnoreCase))
                {
                    SaveService(header, absoluteUri);
                }
            }
        }

        private void SaveService(AuthHeader header, string id)
        {
            _services[id] = header;
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.SavedAuthData(id), LogLevel.Information);
        }

        /// <summary>
        /// Returns the header's Realm, which serves as the key into the token store, or null when
        /// the id is unknown.
        /// </summary>
        public string GetValue(string id)
        {
            if (!_services.TryGetValue(id, out var header))
            {
                return null;
            }

            return header.Realm;
        }
    }
}
