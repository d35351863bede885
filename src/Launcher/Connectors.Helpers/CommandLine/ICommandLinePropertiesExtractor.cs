/*
 * Contract for collecting placeholder values for a command-line template from connector parameters
 * and credentials.
 */
using System.Collections.Generic;
using Connectors.Contracts.Settings;

namespace Connectors.Helpers.CommandLine
{
    public interface ICommandLinePropertiesExtractor
    {
        IReadOnlyDictionary<string, string> ExtractCommandLineProperties(IReadOnlyDictionary<string, string> parameters, ICredentials credentials);
    }
}
