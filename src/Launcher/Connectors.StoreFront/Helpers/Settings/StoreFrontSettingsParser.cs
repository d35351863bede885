using Connectors.Contracts.Settings;
using Connectors.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ICredentials = Connectors.Contracts.Settings.ICredentials;

namespace Connectors.StoreFront.Helpers.Settings
{
    /// <summary>
    /// Builds StoreFrontSettings from the credentials first, then lets connection parameters
    /// override them.
    /// </summary>
    public class StoreFrontSettingsParser : ISettingsParser<StoreFrontSettings>
    {
        public StoreFrontSettings Parse(ICredentials credentials, IConnectionSettings connectionSettings)
        {
            var settings = new StoreFrontSettings
            {
                Domain = credentials.Domain,
                User = credentials.Username,
                Password = credentials.Password
            };

            var actualParameters = connectionSettings.Parameters;
            var parameters = new SettingsParserHelper(actualParameters);

            settings.Url = connectionSettings.Target;
            // Get the resource to subscribe
            settings.Resource = parameters.GetValueFromSettings("resource", null);
            // Timeout in seconds -> milliseconds
            settings.Timeout = parameters.GetIntegerValueFromSettings("timeout") * 1000 ?? settings.Timeout;
            // Resources list from Storefront
            settings.DisplayResources = parameters.Exist("getresources");
            // Protocol type
            settings.Protocol = parameters.GetValueFromSettings("protocol", settings.Protocol);
            // Argin parameters. The normal value has preference, but is always setted from the second.
            settings.User = parameters.GetValueFromSettings("user", settings.User);
            // Explicit parameters replace the values taken from the credentials.
            settings.Password = parameters.GetValueFromSettings("password", settings.Password);
            settings.Domain = parameters.GetValueFromSettings("domain", settings.Domain);
            settings.Resource = parameters.GetValueFromSettings("resource", settings.Resource);
            // Proxy address if exist, if exist you can use the noproxy argument
            settings.Proxy = parameters.GetValueFromSettings("proxy", settings.Proxy);
            // Proxy port if exist
            settings.ProxyPort = parameters.GetIntegerValueFromSettings("proxyport") ?? settings.ProxyPort;
            // No proxy, use this argument if you had proxy settings setted on windows and don't want to use it
            settings.NoProxy = parameters.Exist("noproxy");
            // Linux only, get the script that launch ICA, utility to manual resizing, leave a space at the end
            settings.LinuxLaunchIcaScriptPath = parameters.GetValueFromSettings("linuxicascriptpath", settings.LinuxLaunchIcaScriptPath);
            // Linux only, get the download path for the ICA file
            settings.LinuxIcaDownloadPath = parameters.GetValueFromSettings("linuxicadownloadpath", settings.LinuxIcaDownloadPath);

            // SSL3 Argument
            if (parameters.Exist("ssl3"))
            {
                // Each flag is ORed into the current value, so several protocol keys can be
                // combined with whatever value the settings already held.
                settings.SecurityProtocolTypes |= SecurityProtocolType.Ssl3;
            }

            // TLS Argument
            if (parameters.Exist("tls"))
            {
                settings.SecurityProtocolTypes |= SecurityProtocolType.Tls;
            }

            // TLS 1.1 Argument
            if (parameters.Exist("tls11"))
            {
                settings.SecurityProtocolTypes |= SecurityProtocolType.Tls11;
            }

            // TLS 1.2 Argument
            if (parameters.Exist("tls12"))
            {
                settings.SecurityProtocolTypes |= SecurityProtocolType.Tls12;
            }
                        
            // Displayconfiguration
            var displayConfiguration = parameters.GetValueFromSettings("displayConfiguration", "fullscreen");
            SetDisplayConfigurationFromString(settings, displayConfiguration);
            
            var rename = GetRenameMap();
            // Only keys present in the incoming parameters are copied, and they are stored under
            // the renamed key, e.g. "color" -> "colourDepth". The map's target names are unique,
            // so ToDictionary cannot hit a duplicate key.
            settings.ConnectorParameters = rename
                .Where(x => actualParameters.ContainsKey(x.Key))
                .ToDictionary(
                    x => x.Value,
                    x => actualParameters[x.Key]);

            return settings;
        }

        private static void SetDisplayConfigurationFromString(
        StoreFrontSettings settings,
            string displayConfiguration)
        {
            settings.DisplayConfiguration = new DisplayConfiguration(displayConfiguration);
        }

        /// <summary>
        /// Lookups use the incoming dictionary's own comparer, so matching a lowercase key here
        /// depends on how the caller built it.
        /// </summary>
        private static Dictionary<string, string> GetRenameMap()
        {
            return new Dictionary<string, string>
            {
                { "audio", "audio" },
                { "color", "colourDepth" },
                { "display", "display" },
                { "displaypercent", "displayPercent" },
                { "displayabsolute", "displayAbsolute" },
                { "keypassthrough", "transparentKeyPassthrough" },
                { "folderredirection", "specialFolderRedirection" },
                { "cleartyperemoting", "clearTypeRemoting" },
                { "comport", "comPortMapping" },
                { "virtualcomport", "virtualComPort" },
                { "clientprinters", "clientPrinter" },
                { "desktopviewer", "showDesktopViewer" },
                { "seamlessmode", "seamlessmode" },
                { "filesecurity", "filesecurity" },
                { "micwebcsecurity", "micwebcsecurity" },
                { "usbothersecurity", "usbothersecurity" },
                { "pdasecurity", "pdasecurity" },
                { "configlocalres", "configlocalres" },
            };
        }
    }
}
