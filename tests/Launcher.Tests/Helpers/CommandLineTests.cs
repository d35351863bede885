/*
 * Checks how ProcessHelper turns a "commandLine" template into a file name and arguments, filling
 * placeholders from credentials, custom fields and other parameters, and how ReplaceLine swaps a
 * whole line in a text. The helper is built from its real builders with a null logger.
 */
using System.Collections.Generic;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.Helpers.CommandLine;
using Connectors.Helpers.Extensions;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Launcher.Tests.Helpers
{
    public class CommandLineTests
    {
        private readonly ProcessHelper _processHelper = new ProcessHelper(new CommandLineBuilder(), new CommandLinePropertiesExtractor(),
            new ProcessInformationBuilder(), NullLogger<ProcessHelper>.Instance);

        [Fact]
        public void BuildsTheProcessFromTheTemplateWithCredentialsFieldsAndParameters()
        {
            var credentials = new Credentials("user1", "pa$word", "lab", "user1@lab", new List<AccountCustomField> { new AccountCustomField { Name = "pin", Value = "42" } });
            // "{USERNAME}" and "{domain}" differ in case yet both resolve; "{pin}" comes from the
            // custom field and "{host}" from the other parameter.
            var parameters = new Dictionary<string, string> { ["commandLine"] = "\"/opt/my client/run\" -u {USERNAME}@{domain} -p {password} {pin} {host}", ["host"] = "srv" };

            var startInfo = _processHelper.BuildProcessStartInfo(parameters, credentials);

            // The quoted first token keeps its space and loses its quotes as the file name.
            Assert.Equal("/opt/my client/run", startInfo.FileName);
            Assert.Equal("-u user1@lab -p pa$word 42 srv", startInfo.Arguments);

            // Unquoted, the first token up to a space is the file name and the rest becomes the
            // arguments.
            var configuredByName = _processHelper.BuildProcessStartInfo(new Dictionary<string, string> { ["commandLine"] = "client --config client.conf" }, credentials);
            Assert.Equal(("client", "--config client.conf"), (configuredByName.FileName, configuredByName.Arguments));
        }

        /// <summary>
        /// Case 1: lowercase "title=x" still matches and is replaced up to its newline. Case 2: the
        /// match ends at the end of the text. Case 3: no match leaves the text, trailing newline
        /// included, unchanged.
        /// </summary>
        [Theory]
        [InlineData("a=1\ntitle=x\nb=2", "a=1\nTitle=id\nb=2")]
        [InlineData("a=1\nTitle=x", "a=1\nTitle=id")]
        [InlineData("a=1\n", "a=1\n")]
        public void ReplacesAWholeLineUpToItsNewLineOrTheEnd(string content, string expected)
        {
            Assert.Equal(expected, content.ReplaceLine("Title=", "Title=id"));
        }
    }
}
