// Stand-in for MideZa.Core.Serialization and its Newtonsoft.Json flavour (outside libraries of the launcher),
// written from their callers: JSON through Newtonsoft.Json.
namespace MideZa.Core.Serialization
{
    public interface IDeserializer
    {
        T Deserialize<T>(string text);
    }
}

namespace MideZa.Core.Serialization.Newtonsoft.Json
{
    public class JsonSerializer : IDeserializer
    {
        public static JsonSerializer Default { get; } = new JsonSerializer();

        T IDeserializer.Deserialize<T>(string text) => global::Newtonsoft.Json.JsonConvert.DeserializeObject<T>(text);
    }
}
