/*
 * This is the JSON shape of the resource list: one Resources array, filled by deserialization.
 */
namespace Connectors.NetScaler.Helpers.Values
{
    public class IcaResourcesResponse
    {
        public IcaResource[] Resources { get; set; }
    }
}
