/*
 * Holds only a success flag, with no body or other data.
 */
namespace Connectors.NetScaler.Helpers.Values
{
    public class EmptyResponse
    {
        public bool Success { get; set; }
    }
}
