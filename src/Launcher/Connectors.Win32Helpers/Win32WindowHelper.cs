/*
 * Window lookups built on Win32. Each lookup first snapshots all top-level windows, then filters
 * them by title, owning process or class. Title and class text are read into fixed buffers of 1024
 * and 256 characters, so longer text comes back truncated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;

namespace Connectors.Win32Helpers
{
    public static class Win32WindowHelper
    {
        private const string DialogClassName = "#32770";

        public static Rectangle GetWindowRectangle(IntPtr handle)
        {
            // The return value is ignored, so a handle that is no longer valid is not reported as
            // an error here.
            Win32.GetWindowRect(handle, out var rect);
            // FromLTRB turns edges into a size: Left 10, Top 20, Right 110, Bottom 70 gives a 100
            // by 50 rectangle at (10, 20).
            return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        /// <summary>The text of a message box that <paramref name="process"/> shows, or null.</summary>
        public static string ReadMessageBoxContent(Process process)
        {
            // Picks the first visible top-level dialog-class window whose owning process id equals
            // process.Id. A zero thread id means the lookup failed, and that window is skipped.
            var dialog = GetTopLevelWindows()
                .FirstOrDefault(w => Win32.GetWindowThreadProcessId(w, out var pid) != 0 && pid == process.Id
                                     && GetClassName(w) == DialogClassName && Win32.IsWindowVisible(w));
            if (dialog == IntPtr.Zero)
            {
                return null;
            }

            var texts = new List<string>();
            // EnumChildWindows reaches nested children too. Only Static controls with non-blank
            // text are kept, in enumeration order.
            Win32.EnumChildWindows(dialog, (child, _) =>
            {
                if (GetClassName(child) == "Static" && !string.IsNullOrWhiteSpace(GetWindowText(child)))
                {
                    texts.Add(GetWindowText(child));
                }

                return true;
            }, IntPtr.Zero);

            // A dialog with no readable text gives null, the same as no dialog at all; otherwise
            // the lines are joined with Environment.NewLine.
            return texts.Count == 0 ? null : string.Join(Environment.NewLine, texts);
        }

        /// <summary>The handles of the top-level windows titled <paramref name="title"/>.</summary>
        public static IEnumerable<IntPtr> FindWindows(string title) =>
            GetTopLevelWindows().Where(w => GetWindowText(w) == title).ToList();

        /// <summary>The visible top-level window whose title holds <paramref name="userSessionId"/>, or zero.</summary>
        public static IntPtr FindSessionWindow(Guid userSessionId) =>
            GetTopLevelWindows().FirstOrDefault(w => Win32.IsWindowVisible(w) && GetWindowText(w).Contains(userSessionId.ToString()));

        /// <summary>
        /// The list is filled during the synchronous EnumWindows call, so the lambda is needed only
        /// for the duration of that call.
        /// </summary>
        private static List<IntPtr> GetTopLevelWindows()
        {
            var windows = new List<IntPtr>();
            Win32.EnumWindows((handle, _) =>
            {
                windows.Add(handle);
                return true;
            }, IntPtr.Zero);
            return windows;
        }

        private static string GetWindowText(IntPtr handle)
        {
            var text = new StringBuilder(1024);
            Win32.GetWindowText(handle, text, text.Capacity);
            return text.ToString();
        }

        private static string GetClassName(IntPtr handle)
        {
            var name = new StringBuilder(256);
            Win32.GetClassName(handle, name, name.Capacity);
            return name.ToString();
        }
    }
}
