/*
 * Contract for splitting a command line into executable file name and argument string.
 */
namespace Connectors.Helpers.CommandLine
{
    public interface IProcessInformationBuilder
    {
        (string fileName, string args) BuildProcessInformation(string commandLine);
    }
}
