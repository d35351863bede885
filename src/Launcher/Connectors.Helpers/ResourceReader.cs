/*
 * Reads an embedded manifest resource, looked up by name in the assembly that defines T, and
 * returns its whole content as text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Launcher.Resources;

namespace Connectors.Helpers
{
    public class ResourceReader : IResourceReader
    {
        public async Task<string> ReadResource<T>(string resourceName)
        {
            if (string.IsNullOrWhiteSpace(resourceName))
            {
                throw new ArgumentNullException(nameof(resourceName), TextResources.CommonConnector.ValueCannotBeNullOrWhitespace());
            }

            var resourceAssembly = typeof(T).Assembly;
            if (resourceAssembly == null)
            {
                throw new ArgumentNullException(nameof(resourceAssembly), TextResources.CommonConnector.ValueCannotBeNullOrWhitespace());
            }

            // The name must be the full manifest name; GetManifestResourceStream returns null when
            // none matches, which is turned into an ArgumentException.
            var templateResourceStream = resourceAssembly.GetManifestResourceStream(resourceName);
            if (templateResourceStream == null)
            {
                throw new ArgumentException(TextResources.CommonConnector.ResourceNotFoundByName(resourceName), nameof(resourceName));
            }

            // StreamReader uses UTF-8 unless a byte order mark says otherwise, and disposing it
            // also closes the resource stream.
            using (var reader = new StreamReader(templateResourceStream))
            {
                return await reader.ReadToEndAsync();
            }
        }

    }
}
