/*
 * Gives per-subfolder scratch locations under a fixed folder in the system temp path, creating the
 * folder on first use and, on later calls, deleting its files created seven or more days ago.
 */
using System;
using System.IO;
using System.Linq;

namespace Connectors.Helpers
{
    public class FileHelper : IFileHelper
    {
        public string GetTempFolder(string subfolder)
        {
            var tempPath = Path.Combine(Path.GetTempPath(), "LoginPI", subfolder);
            // Every failure here is swallowed, so the path is returned even if it could not be
            // created or cleaned.
            try
            {
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                else
                {
                    // Only top-level files are checked; subdirectories are left alone.
                    Directory.GetFiles(tempPath)
                        .Where(file => File.GetCreationTimeUtc(file).AddDays(7) <= DateTime.UtcNow)
                        .ToList()
                        .ForEach(RemoveFile);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return tempPath;
        }

        public string GetTempFile(string subfolder, string fileName)
        {
            return Path.Combine(GetTempFolder(subfolder), fileName);
        }

        private static void RemoveFile(string filePath)
        {
            try
            {
                File.Delete(filePath);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
