/*
 * Plain data record for one connection window: its session, native handle, kind, size and open
 * state.
 */
using System;

namespace Launcher.OS.Interfaces
{
    public class ConnectionWindow
    {
        public bool IsOpened { get; set; }
        public Guid UserSessionId { get; set; }
        public IntPtr Win32Handle { get; set; }
        public WindowTypes WindowType { get; set; }
        public int WindowHeight { get; set; }
        public int WindowWidth { get; set; }
    }
}
