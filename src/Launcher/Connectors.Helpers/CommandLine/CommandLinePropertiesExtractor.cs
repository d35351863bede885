/*
 * Builds the placeholder map used by the command-line builder: each key is wrapped in braces, so
 * "username" becomes "{username}", and values come from the four fixed credential properties, then
 * the credential fields, then the parameters, leaving out any entry named "commandLine".
 */
using System;
using System.Collections.Generic;
using Connectors.Contracts.Settings;

namespace Connectors.Helpers.CommandLine
{
    public class CommandLinePropertiesExtractor : ICommandLinePropertiesExtractor
    {
        public IReadOnlyDictionary<string, string> ExtractCommandLineProperties(
            IReadOnlyDictionary<string, string> parameters,
            ICredentials credentials)
        {
            static string CreateKey(string key) => $"{{{key}}}";

            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            if (credentials == null)
            {
                throw new ArgumentNullException(nameof(credentials));
            }

            // Dictionary.Add throws ArgumentException on a repeated key, so a field or parameter
            // whose braced name already exists, such as one named "username", makes extraction
            // fail.
            var properties = new Dictionary<string, string>
            {
                { CreateKey("username"), credentials.Username },
                { CreateKey("password"), credentials.Password },
                { CreateKey("domain"), credentials.Domain },
                { CreateKey("email"), credentials.Email },
            };

            foreach (var field in credentials.Fields)
            {
                if (field.Name == "commandLine")
                {
                    continue;
                }

                properties.Add(CreateKey(field.Name), field.Value);
            }

            foreach (var parameter in parameters)
            {
                // The template itself is skipped so it is never substituted into its own text.
                if (parameter.Key == "commandLine")
                {
                    continue;
                }

                properties.Add(CreateKey(parameter.Key), parameter.Value);
            }

            return properties;
        }
    }
}
