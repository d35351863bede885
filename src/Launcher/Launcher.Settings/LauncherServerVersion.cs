/*
 * Wraps one settable string, Value, with no checks.
 */
namespace Launcher.Settings
{
    public class LauncherServerVersion
    {
        public string Value { get; set; }
    }
}
