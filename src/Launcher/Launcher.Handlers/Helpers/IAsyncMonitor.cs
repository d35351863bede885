/*
 * Per-key mutual exclusion: a caller enters for a key, does its work, then exits for the same key.
 */
namespace Launcher.Handlers.Helpers
{
    public interface IAsyncMonitor <in T>
    {
        void Enter(T value);
        void Exit(T value);
    }
}
