/*
 * Immutable pair of a name and a URL for one authentication method that a store lists.
 */
namespace Connectors.NetScaler.Helpers.Values
{
    public class AuthenticationMethod
    {
        public string Name { get; }
        public string Url { get; }

        public AuthenticationMethod(string name, string url)
        {
            Name = name;
            Url = url;
        }
    }
}
