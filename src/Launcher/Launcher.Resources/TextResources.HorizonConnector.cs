/*
 * Text of the messages about the Horizon client's exit and absence.
 */
namespace Launcher.Resources
{
    public static partial class TextResources
    {
        public static class HorizonConnector
        {
            public static string ClientExited(object value) => $"The Horizon client exited with code {value}";

            public static string ClientNotFound() => "The Horizon client (vmware-view) was not found";
        }
    }
}
