/*
 * Immutable holder for whether connector focus rotation is on and for its interval, which
 * ConnectorFocusBootstrapper treats as seconds.
 */
namespace Launcher.Presentation.Base.Configuration.ConnectorFocus
{
    public class ConnectorFocusSettings : IConnectorFocusSettings
    {
        public bool IsEnabled { get; }

        public int RotatingInterval { get; }

        public ConnectorFocusSettings(bool isEnabled, int rotatingInterval)
        {
            IsEnabled = isEnabled;
            RotatingInterval = rotatingInterval;
        }
    }
}
