/*
 * Splits a complete command line into the executable to start and the remaining argument text,
 * honouring a quoted executable path such as one that contains spaces.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Launcher.Resources;

namespace Connectors.Helpers.CommandLine
{
    public class ProcessInformationBuilder : IProcessInformationBuilder
    {
        public (string fileName, string args) BuildProcessInformation(string commandLine)
        {
            if (commandLine == null) throw new ArgumentNullException(nameof(commandLine));

            // Only the first space-separated token is tested, so quotes that appear only in the
            // arguments still take the unquoted path.
            var containsQuoteChar = commandLine.TrimStart().Split(' ').First().Contains("\"");
            string fileName, arguments;
            if (containsQuoteChar)
            {
                // Takes the first double-quoted run, where Groups[0] keeps the quotes and
                // Groups[1] is the inner path; e.g. "C:\Program Files\a.exe" -v yields C:\Program
                // Files\a.exe and -v, while a missing closing quote throws.
                var match = Regex.Match(commandLine, "\\\"([^\"]*)\\\"");
                if (!match.Success)
                {
                    throw new InvalidOperationException(TextResources.CommonConnector.CouldNotFindProcessFileName());
                }
                
                var quotedFileName = match.Groups[0].Value;
                fileName = match.Groups[1].Value;

                arguments = RemoveSubstringAndTrim(commandLine, quotedFileName);
            }
            else
            {
                fileName = commandLine.TrimStart().Split(' ').First();
                arguments = RemoveSubstringAndTrim(commandLine, commandLine.TrimStart().Split(' ').First());
            }
            
            return (fileName, arguments);
        }

        /// <summary>
        /// Removes only the first ordinal occurrence of the file name text, then trims both ends.
        /// </summary>
        private static string RemoveSubstringAndTrim(string commandLine, string fileName)
            => commandLine.Remove(commandLine.IndexOf(fileName, StringComparison.Ordinal), fileName.Length).Trim();
    }
}
