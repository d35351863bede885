/*
 * Contract turning credentials and connection settings into a TSettings object; out makes it
 * covariant.
 */
using Connectors.Contracts.Settings;

namespace Connectors.StoreFront.Helpers.Settings
{
    public interface ISettingsParser<out TSettings> 
    {
        TSettings Parse(
            ICredentials credentials,
            IConnectionSettings connectionSettings);
    }
}
