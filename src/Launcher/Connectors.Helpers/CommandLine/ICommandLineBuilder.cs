/*
 * Contract for turning a command-line template and placeholder values into a final command.
 */
using System.Collections.Generic;

namespace Connectors.Helpers.CommandLine
{
    public interface ICommandLineBuilder
    {
        string BuildCommandLineCommand(string template, IReadOnlyDictionary<string, string> properties);
    }
}
