using System.Collections.Generic;
using System.Net;
using Connectors.Helpers;

namespace Connectors.StoreFront.Helpers.Settings
{
    /// <summary>
    /// Class contains All Store Front connector settings.
    /// </summary>
    public class StoreFrontSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether need to display and select Resource.
        /// </summary>
        public bool DisplayResources { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether don't use proxy.
        /// </summary>
        public bool NoProxy { get; set; }

        /// <summary>
        /// Gets or sets the protocol.
        /// </summary>
        /// <value>
        /// The protocol.
        /// </value>
        public string Protocol { get; set; }

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public string User { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the domain.
        /// </summary>
        /// <value>
        /// The domain.
        /// </value>
        public string Domain { get; set; }

        /// <summary>
        /// Gets or sets the login url.
        /// </summary>
        /// <value>
        /// The login url.
        /// </value>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the resource name.
        /// </summary>
        /// <value>
        /// The resource name.
        /// </value>
        public string Resource { get; set; }

        /// <summary>
        /// Gets or sets the proxy name.
        /// </summary>
        /// <value>
        /// The proxy name.
        /// </value>
        public string Proxy { get; set; }

        /// <summary>
        /// Gets or sets the proxy port.
        /// </summary>
        /// <value>
        /// The proxy port.
        /// </value>
        public int ProxyPort { get; set; } = 80;

        /// <summary>
        /// Gets or sets the timeout.
        /// </summary>
        /// <value>
        /// The timeout in milliseconds.
        /// </value>
        public int Timeout { get; set; } = 1200000;

        /// <summary>
        /// Gets or sets the Path for the script that will launch ICA file after download on linux OS.
        /// </summary>
        public string LinuxLaunchIcaScriptPath { get; set; }

        /// <summary>
        /// Gets or sets the path for download ICA file on linux OS.
        /// </summary>
        public string LinuxIcaDownloadPath { get; set; }

        /// <summary>
        /// Gets or sets the security protocol types.
        /// </summary>
        /// <value>
        /// The security protocols.
        /// </value>
        public SecurityProtocolType SecurityProtocolTypes { get; set; }

        /// <summary>
        /// Gets or sets the connector parameters.
        /// </summary>
        /// <value>
        /// The connector parameters.
        /// </value>
        public Dictionary<string, string> ConnectorParameters { get; set; }

        /// <summary>
        /// Gets or sets the display configuration data.
        /// </summary>
        public DisplayConfiguration DisplayConfiguration { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreFrontSettings"/> class.
        /// </summary>
        public StoreFrontSettings()
        {
            // Created empty so GenerateICAXml can enumerate it without a null check; with no
            // entries the launch XML holds only clientName. The setter can still replace it with
            // null, which would make that enumeration throw. A "displayAbsolute" entry must have
            // the form "WIDTHxHEIGHT".
            ConnectorParameters = new Dictionary<string, string>();
        }
    }
}
