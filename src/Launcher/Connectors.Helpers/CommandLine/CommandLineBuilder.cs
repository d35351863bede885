/*
 * Fills a command-line template by replacing each property key with its value, matching keys
 * case-insensitively and treating every value as literal text, with a null value becoming empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Connectors.Helpers.CommandLine
{
    public class CommandLineBuilder : ICommandLineBuilder
    {
        public string BuildCommandLineCommand(string template, IReadOnlyDictionary<string, string> properties)
        {
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }
            if (properties == null)
            {
                throw new ArgumentNullException(nameof(properties));
            }

            // Replacements run one after another in the dictionary's enumeration order, each on
            // the result of the previous one, so a value that itself contains another key can be
            // replaced again later; e.g. {user}=bob turns "run {USER}" into "run bob".
            return properties.Aggregate(template, (current, property) =>
                ReplaceCaseInsensitive(current, property.Key, property.Value));
        }

        private static string ReplaceCaseInsensitive(string input, string search, string replacement)
        {
            return Regex.Replace(
                input,
                Regex.Escape(search),
                // '$' is a special escape character in regular expressions.
                // If you want to use '$' literally, you need to replace it with a DOUBLE '$' sign 
                (replacement?.Replace("$", "$$")) ?? string.Empty,
                RegexOptions.IgnoreCase
            );
        }
    }
}
