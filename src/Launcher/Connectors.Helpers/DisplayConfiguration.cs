/*
 * Parses a display setting that is either a value starting with "fullscreen" in any case, or a
 * WIDTHxHEIGHT size such as "1920 x 1080" giving "1920" and "1080".
 */
using System;
using System.Linq;

namespace Connectors.Helpers
{
    public class DisplayConfiguration
    {
        public string DisplayHRes { get; }
        public string DisplayVRes { get; }

        public bool IsFullScreen { get; } = true;

        public DisplayConfiguration(string displayConfiguration)
        {
            if (displayConfiguration.ToLower().Trim().StartsWith("fullscreen"))
            {
                return;
            }

            // Only a lowercase x separates the parts; each part must parse as int, and fewer than
            // two parts throws.
            var values = displayConfiguration.Split('x').Select(s => s.Trim()).Select(int.Parse).ToArray();
            DisplayHRes = values[0].ToString();
            DisplayVRes = values[1].ToString();
            IsFullScreen = false;
        }
    }
}
