/*
 * Read-only settings for connector focus: whether it is on, and its rotating interval as an
 * integer.
 */
namespace Launcher.Presentation.Base.Configuration.ConnectorFocus
{
    public interface IConnectorFocusSettings
    {
        bool IsEnabled { get; }
        int RotatingInterval { get; }
    }
}
