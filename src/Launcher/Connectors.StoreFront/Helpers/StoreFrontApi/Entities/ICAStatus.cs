/*
 * Status values with Success, Retry and Failure fixed at 1–3; Unknown implicitly becomes 4.
 */
namespace Connectors.StoreFront.Helpers.StoreFrontApi.Entities
{
    public enum ICAStatus
    {
        Success = 1,
        Retry = 2,
        Failure = 3,
        Unknown
    }
}
