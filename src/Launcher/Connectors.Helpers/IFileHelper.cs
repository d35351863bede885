/*
 * Contract for locating temp folders and file paths by subfolder name.
 */
namespace Connectors.Helpers
{
    public interface IFileHelper
    {
        string GetTempFolder(string subfolder);
        string GetTempFile(string subfolder, string fileName);
    }
}
