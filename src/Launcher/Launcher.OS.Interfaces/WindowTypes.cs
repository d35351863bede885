/*
 * The kinds of window that a ConnectionWindow can describe.
 */
namespace Launcher.OS.Interfaces
{
    public enum WindowTypes
    {
        Win32Window,
        ApplicationWindow,
        WindowsNative,
        Process
    }
}
