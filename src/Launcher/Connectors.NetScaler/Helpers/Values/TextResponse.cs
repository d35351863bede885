/*
 * Adds the raw response body text to EmptyResponse; the parsing extensions read this text.
 */
namespace Connectors.NetScaler.Helpers.Values
{
    public class TextResponse : EmptyResponse
    {
        public string TextResult { get; set; }
    }
}
