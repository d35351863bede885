/*
 * Base lookup contract that returns the stored string for an id.
 */
namespace Connectors.StoreFront.Helpers.StoreFrontApi.Repositories.Interfaces
{
    public interface IStringRepository
    {
        string GetValue(string id);
    }
}
