/*
 * String lookup by id that also stores service tokens through Add.
 */
using Connectors.StoreFront.Helpers.StoreFrontApi.Entities;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Repositories.Interfaces
{
    public interface ITokenRepository : IStringRepository
    {
        void Add(ServiceToken value);
    }
}
