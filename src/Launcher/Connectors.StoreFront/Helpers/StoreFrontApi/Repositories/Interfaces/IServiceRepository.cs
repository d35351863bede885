/*
 * String lookup by id, extended to add entries from an auth header and the Uri that returned it.
 */
using System;
using Connectors.StoreFront.Helpers.StoreFrontApi.Entities;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Repositories.Interfaces
{
    public interface IServiceRepository : IStringRepository
    {
        void Add(AuthHeader header, Uri responseUri);
    }
}
