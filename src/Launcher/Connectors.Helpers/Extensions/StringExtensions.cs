/*
 * Replaces the line segment that starts at the first case-insensitive match of a prefix, keeping
 * the line break that ends it.
 */
using System;

namespace Connectors.Helpers.Extensions
{
    public static class StringExtensions
    {
        public static string ReplaceLine(this string content, string lineStart, string lineReplacement)
        {
            var lineIndex = content.IndexOf(lineStart, StringComparison.CurrentCultureIgnoreCase);
            if (lineIndex < 0)
            {
                return content;
            }

            var lineEndIndex = content.IndexOf("\r\n", lineIndex + 1, StringComparison.Ordinal);
            if (lineEndIndex == -1)
            {
                lineEndIndex = content.IndexOf("\n", lineIndex + 1, StringComparison.Ordinal);
            }

            if (lineEndIndex == -1)
            {
                lineEndIndex = content.Length;
            }

            // E.g. "a=1\r\nb=2" with prefix "b=" and replacement "b=3" gives "a=1\r\nb=3"; the
            // match need not be at a line start, and text before it on that line is kept.
            return content.Substring(0, lineIndex) + lineReplacement + content.Substring(lineEndIndex);
        }
    }
}
