/*
 * Contract for reading an embedded text resource from the assembly of T.
 */
using System.Threading.Tasks;

namespace Connectors.Helpers
{
    public interface IResourceReader
    {
        Task<string> ReadResource<T>(string resourceName);
    }
}
