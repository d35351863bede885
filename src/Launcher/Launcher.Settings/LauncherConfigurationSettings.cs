/*
 * Plain settable settings for the launcher's version, name and server address.
 */
using System;

namespace Launcher.Settings
{
    public class LauncherConfigurationSettings
    {
        public string LauncherVersion { get; set; }
        public string LauncherName { get; set; }
        public Uri ServerUrl { get; set; }
    }
}
