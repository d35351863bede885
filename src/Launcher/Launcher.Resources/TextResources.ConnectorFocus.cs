/*
 * Text of the message shown when focus is asked of a connector that has no window.
 */
namespace Launcher.Resources
{
    public static partial class TextResources
    {
        public static class ConnectorFocus
        {
            public static string HeadlessConnectorConnectorFocusUnavailable() => "Connector focus is not available for a headless connector";
        }
    }
}
