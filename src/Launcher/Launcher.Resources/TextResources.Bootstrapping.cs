/*
 * Text of the log and error messages for bootstrapping. Each builder places its argument in the
 * sentence as text, and a null argument comes out empty.
 */
namespace Launcher.Resources
{
    public static partial class TextResources
    {
        public static class Bootstrapping
        {
            /// <summary>
            /// The value is read as minutes: 5 gives "The appliance did not become healthy within 5
            /// minutes".
            /// </summary>
            public static string ApplianceHealthCheckTimeout(object value) => $"The appliance did not become healthy within {value} minutes";

            public static string BootstrapStepAuthenticating() => "Authenticating";

            public static string BootstrapStepCheckingApplianceHealth() => "Checking appliance health";

            public static string BootstrapStepConnecting() => "Connecting";

            public static string BootstrapStepReadingServerConfiguration() => "Reading server configuration";

            public static string BootstrapStepRegistering() => "Registering";

            public static string CheckingApplianceHealth(object value) => $"Checking appliance health for up to {value} minutes";

            public static string ConnectorFocusIsDisabled() => "Connector focus is disabled";

            /// <summary>
            /// The value is read as seconds: 30 gives "rotating every 30 seconds".
            /// </summary>
            public static string ConnectorFocusIsEnabledWithRotatingInterval(object value) => $"Connector focus is enabled, rotating every {value} seconds";

            public static string Error(object value) => $"Bootstrapping failed: {value}";
        }
    }
}
