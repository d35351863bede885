/*
 * Contract for turning a password into an encrypted text form.
 */
namespace Connectors.Helpers
{
    public interface ICryptProtect
    {
        string EncryptPassword(string password);
    }
}
