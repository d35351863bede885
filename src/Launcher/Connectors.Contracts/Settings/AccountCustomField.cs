/*
 * A named extra value attached to an account's credentials.
 */
namespace Connectors.Contracts.Settings
{
    public class AccountCustomField
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
