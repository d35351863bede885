/*
 * Immutable flag telling whether the process runs inside a container.
 */
namespace Launcher.Presentation.Base.Configuration.Runtime
{
    public class RuntimeSettings
    {
        public bool RunningInContainer { get; }

        public RuntimeSettings(bool runningInContainer)
        {
            RunningInContainer = runningInContainer;
        }
    }
}
